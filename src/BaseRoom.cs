/*
 * Shows one room's four parameter ranges (water, energy, people, works) in its text fields and
 * scores each Motion call into GameManager.Instance.Score. Start writes the bare ranges, and
 * TextUpdate later swaps in current values colored by whether they fall in range. Setting
 * StateDestroy to true shows the destroy effect and starts a countdown in Update. When the
 * countdown runs out, Update hands the object to GameManager.SetDestroy.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseRoom : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] public RoomType _type;
    /// <summary>
    /// Each range holds its minimum in x and its maximum in y, and TextUpdate treats both bounds as
    /// inclusive.
    /// </summary>
    [SerializeField] public Vector2 _water;
    [SerializeField] public Vector2 _energy;
    [SerializeField] public Vector2 _people;
    [SerializeField] public Vector2 _works;
    [SerializeField] public TMP_Text _waterT;
    [SerializeField] public TMP_Text _energyT;
    [SerializeField] public TMP_Text _peopleT;
    [SerializeField] public TMP_Text _worksT;
    [SerializeField] public string _name;
    [SerializeField] public string _description;

    /// <summary>
    /// Added on a Motion call while the room is not being destroyed; _scoreInDestroy is used
    /// instead while it is.
    /// </summary>
    [SerializeField] private int _scoreInMotion;
    [SerializeField] private int _scoreInDestroy;
    [SerializeField] private GameObject _destroyEfect;

    #region Influence
    [Header("Influence")]
    public Vector2 _influence;
    [SerializeField] public InfluenceType influenceType;
    [SerializeField] private InfluenceVisual _influenceVisual;
    public int _Vwater = 0;
    public int _Venergy = 0;
    public int _Vpeople = 0;
    public int _Vworks = 0;
    #endregion
    [SerializeField] private TMP_Text _timerT;

    [SerializeField] private float _timeToDestroy = 60;
    [SerializeField] private ScoreEfect _score;

    /// <summary>
    /// Current values that TextUpdate checks against the matching ranges above.
    /// </summary>
    [HideInInspector] public int _Сwater;
    [HideInInspector] public int _Сenergy;
    [HideInInspector] public int _Сpeople;
    [HideInInspector] public int _Сworks;

    [HideInInspector] public int Id = 0;

    private void Start()
    {
        // Starts the countdown at its full length.
        timer = _timeToDestroy;
        _influenceVisual.SetInfluence((int)_influence.x, (int)_influence.y);
        // For example, a _water of (2,5) shows as "2-5" until TextUpdate replaces it.
        _waterT.text = $"{_water.x}-{_water.y}";
        _energyT.text = $"{_energy.x}-{_energy.y}";
        _peopleT.text = $"{_people.x}-{_people.y}";
        _worksT.text = $"{_works.x}-{_works.y}";
    }

    private bool _stateDestroy;
    private float timer;

    /// <summary>
    /// Only clearing the flag resets the timer, so a room flagged again starts its countdown from
    /// full, while setting true twice keeps the remaining time.
    /// </summary>
    public bool StateDestroy { get => _stateDestroy; set
        {
            if (!value) timer = _timeToDestroy;
            _stateDestroy = value;
        }
    }
    protected virtual void UseResource() { }
    protected virtual void UseParameters() { }
    public virtual void UseInfluence() {}
    public void Motion()
    {
        if (StateDestroy)
        {
            _score.SetText(_scoreInDestroy);
            _score.PlayScoreEffect();
            GameManager.Instance.Score += _scoreInDestroy;
        }
        else
        {
            GameManager.Instance.Score += _scoreInMotion;
            _score.SetText(_scoreInMotion);
            _score.PlayScoreEffect();
        }
    }

    public void OpenInfo(bool state)
    {
        // The panel is shown or hidden by state, but the texts are copied over either way.
        GameManager.Instance._image.SetActive(state);
        GameManager.Instance._waterT.text = _waterT.text;
        GameManager.Instance._energyT.text = _energyT.text;
        GameManager.Instance._peopleT.text = _peopleT.text;
        GameManager.Instance._worksT.text = _worksT.text;
        GameManager.Instance._name.text = $"{_name}:";
        GameManager.Instance._descriptoin.text = $"{_description}:";
    }

    public void TextUpdate()
    {
        // With _Сwater 3 and range (2,5) this gives "<color=green>3</color> (2-5)"; a value of 6
        // gives the red form.
        _waterT.text = _Сwater >= _water.x && _Сwater <= _water.y ? $"<color=green>{_Сwater}</color> ({_water.x}-{_water.y})" : $"<color=red>{_Сwater}</color> ({_water.x}-{_water.y})";
        _energyT.text = _Сenergy >= _energy.x && _Сenergy <= _energy.y ? $"<color=green>{_Сenergy}</color> ({_energy.x}-{_energy.y})" : $"<color=red>{_Сenergy}</color> ({_energy.x}-{_energy.y})";
        _peopleT.text = _Сpeople >= _people.x && _Сpeople <= _people.y ? $"<color=green>{_Сpeople}</color> ({_people.x}-{_people.y})" : $"<color=red>{_Сpeople}</color> ({_people.x}-{_people.y})";
        _worksT.text = _Сworks >= _works.x && _Сworks <= _works.y ? $"<color=green>{_Сworks}</color> ({_works.x}-{_works.y})" : $"<color=red>{_Сworks}</color> ({_works.x}-{_works.y})";
    }
    [SerializeField]
    public enum RoomType
    {
        Mans,
        Generator,
        Pomp, 
        Production
    }
    public enum InfluenceType { Crest, Radius }

    void Update()
    {
        _destroyEfect.SetActive(StateDestroy);
        if(StateDestroy)
        {
            // The text is set before the decrement; Convert.ToInt32 rounds, so a timer of 59.6
            // shows "60".
            _timerT.text = Convert.ToInt32(timer).ToString();
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // Without a GameManager the timer keeps falling below zero and nothing is
                // destroyed.
                if (GameManager.Instance != null)
                {
                    _score.OnDestroy();
                    GameManager.Instance.SetDestroy(this.gameObject);
                } 
            }
        }
    }
}

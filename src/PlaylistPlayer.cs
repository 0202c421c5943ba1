using System.Collections;               // Корутины
using System.Collections.Generic;       // List<T>
using UnityEngine;                      // Unity API (MonoBehaviour, AudioSource, AudioClip и т.д.)

// ------------------------------------------------------- PlaylistPlayer
[DisallowMultipleComponent]             // Запрет на добавление нескольких PlaylistPlayer на один и тот же GameObject
public class PlaylistPlayer : MonoBehaviour
{
    [Header("Links")]
    [SerializeField]
    private AudioSource _audioSource;                     // Основной источник плейлиста
    [SerializeField]
    private bool _shuffle = false;                        // Случайный порядок треков

    [Header("Optional")]
    [Tooltip("Пауза между треками в секундах (0 = без паузы)")]
    [SerializeField]
    private float _gapSeconds = 0f;                       // Пауза между треками

    // ------------------------------------------------------- Playlist

    [Header("Playlist")]
    [SerializeField]
    private List<AudioClip> _tracks = new();              // Список треков плейлиста

    // ------------------------------------------------------- Playback

    [Header("Playback")]
    [SerializeField]
    private bool _playOnStart = true;                     // Автозапуск при старте
    [SerializeField]
    private bool _loopPlaylist = true;                    // Бесконечный цикл плейлиста
    [SerializeField]
    private bool _avoidRepeatInShuffle = true;            // Избегать повтора текущего трека при shuffle

    // ------------------------------------------------------- Radio insert

    [Header("Radio Inserts")]
    [SerializeField]
    private AudioSource _radioSource;                     // Отдельный AudioSource для радио-вставок

    [SerializeField]
    private List<AudioClip> _radioTracks = new();         // Список рекламных / вставочных треков
    [Tooltip("Раз в сколько секунд пытаться включить радио-вставку (пока радио-треки не кончатся)")]
    [Min(0.0f)]
    [SerializeField]
    private float _radioIntervalSeconds = 60f;            // Интервал между попытками вставки

    [Tooltip("За сколько секунд приглушать основной источник до 0")]
    [Min(0.0f)]
    [SerializeField]
    private float _fadeOutSeconds = 1.5f;                 // Плавное затухание основного источника

    [Tooltip("За сколько секунд возвращать громкость основного источника обратно")]
    [Min(0.0f)]
    [SerializeField]
    private float _fadeInSeconds = 1.5f;                  // Плавное возвращение громкости

    // ------------------------------------------------------- Корутины и состояние

    private int _index;                                   // Текущий индекс в плейлисте
    private Coroutine _routine;                           // Корутина основного плейлиста
    private float _savedTime;                             // Сохранённое время трека (пауза приложения)
    private AudioClip _savedClip;                         // Сохранённый клип (пауза приложения)
    private int _lastShuffleIndex = -1;                   // Последний индекс при shuffle
    private bool _paused;                                 // Пауза, включённая пользователем (Pause)

    // Радио
    private int _radioIndex;                              // Индекс текущего радио-трека
    private Coroutine _radioRoutine;                      // Корутина радио-вставок

    private float _mainBaseVolume = 1f;                   // Базовая громкость основного источника
    private float _radioBaseVolume = 1f;                  // Базовая громкость радио-источника

    // ------------------------------------------------------- Инициализация

    // Автоподстановка AudioSource в редакторе
    private void Reset()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Awake()
    {
        if (_audioSource == null)
            _audioSource = GetComponent<AudioSource>();

        // Запоминаем базовую громкость, чтобы программно регулировать её и возвращать назад
        if (_audioSource != null)
            _mainBaseVolume = Mathf.Clamp01(_audioSource.volume);

        if (_radioSource != null)
            _radioBaseVolume = Mathf.Clamp01(_radioSource.volume);
    }

    private void Start()
    {
        if (!_playOnStart) return;  // Автозапуск выключен
        Play();                     // Запускаем плейлист
    }

    public void Play()
    {
        if (_tracks == null || _tracks.Count == 0) return;
        if (_audioSource == null) return;

        // Stop ends both coroutines and restores base volumes, so a repeated Play never runs two
        // playlist loops.
        Stop();
        _routine = StartCoroutine(PlaybackLoop());

        if (_radioRoutine != null)
        {
            StopCoroutine(_radioRoutine);
            _radioRoutine = null;
        }

        // Если задан радио-источник и радио-треки — запускаем вставки
        if (_radioSource != null &&
            _radioTracks != null && _radioTracks.Count > 0 &&
            _radioIntervalSeconds > 0f)
        {
            // Inserts run only with a radio source, at least one radio clip and a positive
            // interval; an interval of 0 turns them off.
            _radioRoutine = StartCoroutine(RadioInsertLoop());
        }
    }

    public void Stop()
    {
        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }

        if (_radioRoutine != null)
        {
            StopCoroutine(_radioRoutine);
            _radioRoutine = null;
        }

        if (_audioSource != null)
        {
            _audioSource.Stop();

            // Возвращаем базовую громкость на случай фейдов при радио-вставках
            _audioSource.volume = _mainBaseVolume;
        }

        if (_radioSource != null)
        {
            _radioSource.Stop();
            _radioSource.volume = _radioBaseVolume;
        }
    }

    public void Pause()
    {
        _paused = true;

        if (_audioSource != null && _audioSource.isPlaying)
            _audioSource.Pause();

        if (_radioSource != null && _radioSource.isPlaying)
            _radioSource.Pause();
    }

    public void Resume()
    {
        _paused = false;

        if (_audioSource != null)
            _audioSource.UnPause();

        if (_radioSource != null)
            _radioSource.UnPause();
    }

    public void Next()
    {
        if (_tracks == null || _tracks.Count == 0) return;
        if (_audioSource == null) return;

        _index = GetNextIndex();
        // -1 means the list ended without looping, so nothing is played.
        if (_index < 0) return;

        PlayOne(_index);
    }

    public void Previous()
    {
        if (_tracks == null || _tracks.Count == 0) return;
        if (_audioSource == null) return;

        // Stops at the first track instead of wrapping.
        _index = Mathf.Clamp(_index - 1, 0, _tracks.Count - 1);
        PlayOne(_index);
    }

    // ------------------------------------------------------- Основной цикл плейлиста

    private IEnumerator PlaybackLoop()
    {
        // Shuffle starts from a random track; otherwise playback resumes from the current index,
        // clamped in case the list has shrunk.
        if (_shuffle)
            _index = GetShuffleIndex();
        else
            _index = Mathf.Clamp(_index, 0, _tracks.Count - 1);

        while (true)
        {
            // The serialized list can be emptied at runtime.
            if (_tracks.Count == 0) yield break;  // Пустой плейлист — выходим

            PlayOne(_index);

            // Next or Previous may start another track during the wait or the gap; the loop then
            // waits for that track instead of advancing past it.
            int playing;
            do
            {
                playing = _index;
                yield return WaitTrackEndSafe(_audioSource);

                if (_gapSeconds > 0f)
                    yield return new WaitForSeconds(_gapSeconds);
            }
            while (_index != playing);

            int nextIndex = GetNextIndex();

            if (nextIndex < 0)
            {
                // Плейлист закончился без loop — завершаем корутину и сбрасываем ссылку
                _routine = null;
                yield break;
            }

            _index = nextIndex;
        }
    }

    // ------------------------------------------------------- Радио-вставки

    private IEnumerator RadioInsertLoop()
    {
        while (true)
        {
            // Радио-треков больше нет — завершаем корутину
            if (_radioTracks == null || _radioIndex >= _radioTracks.Count)
            {
                _radioRoutine = null;
                yield break;
            }

            // Ждём интервал
            float elapsed = 0f;
            while (elapsed < _radioIntervalSeconds)
            {
                // Если плейлист остановили и основной источник уже не играет — радио тоже выходит
                if (_routine == null)
                {
                    if (_audioSource == null || !_audioSource.isPlaying)
                        yield break;
                }

                // Time.deltaTime is scaled, so the interval and the fades stall while
                // Time.timeScale is 0; the interval also stalls while the player is paused.
                if (!_paused) elapsed += Time.deltaTime;
                yield return null;
            }

            // Перепроверяем, что радио-треки всё ещё есть
            if (_radioTracks == null || _radioIndex >= _radioTracks.Count)
            {
                _radioRoutine = null;
                yield break;
            }

            // Фейд OUT основного источника
            if (_audioSource != null)
            {
                // The fade starts from the current volume, so a source already lowered keeps
                // fading from where it is.
                yield return FadeVolume(_audioSource, _audioSource.volume, 0f, _fadeOutSeconds);
            }

            // Берём очередной радио-трек
            AudioClip radioClip = _radioTracks[_radioIndex];
            // The index advances even for a null entry. It is never reset, so each radio clip
            // plays once per component lifetime and later Play calls start no inserts after the
            // last one.
            _radioIndex++;

            // Запускаем радио-вставку (если всё настроено)
            if (_radioSource != null && radioClip != null)
            {
                _radioSource.clip = radioClip;
                _radioSource.time = 0f;
                _radioSource.volume = _radioBaseVolume;
                _radioSource.Play();

                yield return WaitTrackEndSafe(_radioSource);

                _radioSource.Stop();
            }

            // Фейд IN основного источника
            if (_audioSource != null)
            {
                // Volume returns to the level captured in Awake, not to the level before the fade.
                yield return FadeVolume(_audioSource, _audioSource.volume, _mainBaseVolume, _fadeInSeconds);
            }
        }
    }

    // ------------------------------------------------------- Вспомогательные методы

    // Проигрывает конкретный трек основного плейлиста
    private void PlayOne(int i)
    {
        if (_audioSource == null) return;
        if (i < 0 || i >= _tracks.Count) return;

        AudioClip clip = _tracks[i];
        if (clip == null) return;

        _audioSource.clip = clip;

        // Если приложение было на паузе и тот же трек — восстанавливаем примерное время
        if (_savedClip == clip && clip.length > 0.1f)
        {
            // Restoring is limited to clips over 0.1 s so the upper bound (length minus 0.05 s)
            // stays above zero; a position saved at the very end is pulled back to that bound.
            _audioSource.time = Mathf.Clamp(_savedTime, 0f, clip.length - 0.05f);
        }
        else
        {
            _audioSource.time = 0f;
        }

        _audioSource.Play();
        _paused = false;
    }

    // Ждёт примерное окончание трека (учитывает паузу и смену клипа)
    private IEnumerator WaitTrackEndSafe(AudioSource source)
    {
        if (source == null || source.clip == null) yield break;

        var clip = source.clip;

        while (true)
        {
            if (source == null) yield break;

            // Если источник переключили на другой клип — считаем трек завершённым
            if (source.clip != clip) yield break;

            // The end is detected by position, or by the source having stopped on its own (a long
            // frame can pass the margin); a paused source keeps this wait going. For a 180 s clip
            // the wait ends once time reaches 179.95 s.
            if (source.time >= clip.length - 0.05f) yield break;
            if (!source.isPlaying && !_paused) yield break;

            yield return null;
        }
    }

    // Плавный фейд громкости source от from до to за seconds
    private IEnumerator FadeVolume(AudioSource source, float from, float to, float seconds)
    {
        if (source == null) yield break;

        from = Mathf.Clamp01(from);
        to = Mathf.Clamp01(to);

        // A zero duration sets the target at once and avoids dividing by zero below.
        if (seconds <= 0f)
        {
            source.volume = to;
            yield break;
        }

        float t = 0f;

        while (t < seconds)
        {
            if (source == null) yield break;

            t += Time.deltaTime;

            // With seconds = 1.5 and t = 0.75, a = 0.5 and the volume is halfway between from and
            // to.
            float a = Mathf.Clamp01(t / seconds);
            source.volume = Mathf.Lerp(from, to, a);

            yield return null;
        }

        source.volume = to;
    }

    // Следующий индекс в основном плейлисте с учётом shuffle / loop
    private int GetNextIndex()
    {
        if (_tracks == null || _tracks.Count == 0) return -1;

        if (_shuffle)
            return GetShuffleIndex();

        int nextIndex = _index + 1;

        if (nextIndex < _tracks.Count)
            return nextIndex;

        if (!_loopPlaylist)
            return -1;

        return 0;
    }

    // Случайный индекс для shuffle
    private int GetShuffleIndex()
    {
        if (_tracks == null || _tracks.Count == 0) return -1;
        // A single track has nothing to avoid, so the draw loop is skipped.
        if (_tracks.Count == 1) return 0;

        // Up to 8 draws to avoid the previous track. With 2 tracks a repeat still happens with
        // chance (1/2)^8 = 1/256.
        int attempts = 8;
        int newIndex;

        do
        {
            newIndex = Random.Range(0, _tracks.Count);
            attempts--;
        }
        while (_avoidRepeatInShuffle && newIndex == _lastShuffleIndex && attempts > 0);

        // Recorded even when repeats are allowed, so turning avoidance on later works at once.
        _lastShuffleIndex = newIndex;

        return newIndex;
    }

    // ------------------------------------------------------- Пауза приложения (OnApplicationPause)

    private void OnApplicationPause(bool pause)
    {
        if (_audioSource == null) return;

        if (pause)
        {
            // Сохраняем состояние, когда приложение уходит в фон/пауза. Only a playing clip is saved,
            // so a stopped or paused player stays silent on return.
            _savedClip = _audioSource.isPlaying ? _audioSource.clip : null;
            // The saved time is used by PlayOne and on resume only while the same clip is still
            // assigned.
            _savedTime = _audioSource.clip != null ? _audioSource.time : 0f;
        }
        else
        {
            // При возвращении: если было сохранение и клип ещё тот же — пытаемся продолжить
            if (_audioSource.clip != null && _audioSource.clip == _savedClip)
            {
                // The same end margin as in WaitTrackEndSafe, so a restored position never lands
                // past the clip.
                _audioSource.time = Mathf.Clamp(_savedTime, 0f, _audioSource.clip.length - 0.05f);

                // Если не играет — возобновляем
                if (!_audioSource.isPlaying)
                    _audioSource.Play();
            }

            // The saved state serves this return only; later plays of the clip start from 0.
            _savedClip = null;
        }
    }
}

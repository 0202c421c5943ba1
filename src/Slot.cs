/*
 * Fills the shared info panel on GameManager.Instance with the details of the room whose sprite
 * this slot's Image currently shows. The room and sprites lists are matched by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Slot : MonoBehaviour
{
    [SerializeField]
    private List<BaseRoom> room = new List<BaseRoom>();
    [SerializeField]
    private List<Sprite> sprites = new List<Sprite>();
    [SerializeField] Image image;
    public void Enter(bool state)
    {
        GameManager.Instance._image.SetActive(state);
        image = GetComponent<Image>();
        int index = 0;
        // Every sprite is checked, so the last match wins. With no match the index stays 0 and the
        // first room is shown.
        for (int i = 0; i < sprites.Count; i++)
        {
            if (image.sprite == sprites[i])
            {
                index = i;
            }
        }
        GameManager.Instance._name.text = room[index]._name + ":";
        GameManager.Instance._descriptoin.text = room[index]._description + ":";
        // Each range prints its x and y, so 2 and 5 become "2-5".
        GameManager.Instance._waterT.text = string.Format("{0}-{1}", room[index]._water.x, room[index]._water.y);
        GameManager.Instance._energyT.text = string.Format("{0}-{1}", room[index]._energy.x, room[index]._energy.y);
        GameManager.Instance._peopleT.text = string.Format("{0}-{1}", room[index]._people.x, room[index]._people.y);
        GameManager.Instance._worksT.text = string.Format("{0}-{1}", room[index]._works.x, room[index]._works.y);
    }
}

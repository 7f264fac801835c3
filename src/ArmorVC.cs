/*
 * Renders one armor slot. With an armor it shows a quality-coloured background, icon, name and
 * level, and a click opens a product info view. With null it shows an empty common-quality slot
 * with no click action. Init stores the parent used for that info view and redraws at once; Start
 * redraws again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmorVC : MonoBehaviour
{
    Transform parent;
    Armor armor;

    // Use this for initialization
    void Start()
    {
        RefreshView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(Transform parent, Armor armor)
    {
        this.parent = parent;
        this.armor = armor;
        RefreshView();
    }

    void RefreshView()
    {
        if (armor != null)
        {
            Image bgImg = transform.Find("Bg").GetComponent<Image>();
            // armor.quality indexes QualityColors directly, so it must be a valid index into that
            // table.
            bgImg.color = GameData.QualityColors[armor.quality];

            Image iconImg = transform.Find("Icon").GetComponent<Image>();
            iconImg.gameObject.SetActive(true);
            iconImg.sprite = Resources.Load<Sprite>("Product/" + armor.icon);

            Text nameText = transform.Find("Name").GetComponent<Text>();
            nameText.text = armor.name;

            Text levelText = transform.Find("Level").GetComponent<Text>();
            levelText.text = string.Format("Lv{0}", armor.level);

            // Listeners are cleared first because RefreshView runs from both Init and Start, which
            // would otherwise stack duplicate click handlers.
            transform.GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                ProductInfoVC.Create(parent, armor);
            });
        }
        else
        {
            Image bgImg = transform.Find("Bg").GetComponent<Image>();
            bgImg.color = GameData.QualityColors[GameData.Quality_Common];

            Image iconImg = transform.Find("Icon").GetComponent<Image>();
            iconImg.gameObject.SetActive(false);

            Text nameText = transform.Find("Name").GetComponent<Text>();
            nameText.text = "";

            Text levelText = transform.Find("Level").GetComponent<Text>();
            levelText.text = "";

            transform.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }
}

/*
 * A clickable camp building for one talent. Start names it from its TalentName value. Init, given
 * the map world, reads the talent's level, sets the level text and loads the matching building
 * prefab under the first child, keeping an instance that already matches. The first Init also
 * positions the building through RestPos from the camp map configuration. Pointer events show and
 * hide the prefab's Enter child and broadcast clicks through the map world's messenger.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.GameMap;

public class TalentID : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    #region 枚举
    /// <summary>
    /// 天赋工具大院属性    
    /// </summary>
    public enum TalentName
    {
        演武场=243,
        粮仓=240,
        靶场=242,
        工器坊=241,
        军火库=244,
        司天监=245,
    }
    #endregion
    
    
    [Header("天赋类型")] public int talentID;
    [Header("天赋显示名称")] public TalentName talentName;
    public Button btnTalent;
    public Text _Name;
    public Text _Lv;
    public int LvIndex;


    GameMapWorld _world;
    public GameObject gObj;
    GameObject gEnter;
    string buildName;
    bool isFirst;
    
    void Start()
    {
        btnTalent = GetComponent<Button>();
        // The enum's numeric value, as text, is the key passed to ToCL.
        _Name.text = ((int)talentName).ToString().ToCL();
    }

    /// <summary>
    /// 刷新标记
    /// </summary>
    public void Init(GameMapWorld world)
    {
        _world = world;
        // talentID − 1 is the index, so talentID 1 reads element 0.
        int lv = _world.MapData.TalentTree[(talentID - 1)];
        int ShowLv = 1;
        // ShowLv ends as min(lv, 5) + 1, or 1 when lv is below 1: lv 0 gives 1, lv 2 gives 3, lv 7
        // gives 6.
        for (int i = 1; i < 6; i++)
        {
            if (lv >= i)
            {
                ShowLv = i + 1;
            }
            else
            {
                break;
            }
        }
        LvIndex = ShowLv;
        // Uses text key 251 when ShowLv is 1 and 252 otherwise, with * replaced by ShowLv − 1, so
        // lv 2 shows 2.
        _Lv.text = (ShowLv <= 1 ? "251" : "252").ToCL().Replace("*", string.Format("{0}",(ShowLv -1)));
        buildName = talentName switch
        {
            TalentName.演武场 => "Yanwuchang",
            TalentName.粮仓 => "Liangcang",
            TalentName.靶场 => "BaChang",
            TalentName.工器坊 => "GongQiFang",
            TalentName.军火库 => "JunHuoKu",
            TalentName.司天监 => "SiTianJian",
            _ => "Liangcang"
        };

        buildName = string.Format("{0}_{1}", buildName, ShowLv);
        // Unity names instances with a (Clone) suffix, so a building already at this level is kept
        // rather than reloaded.
        if (gObj != null && gObj.name == buildName + "(Clone)")
        {
            return;
        }

        if (gObj != null)
        {
            Destroy(gObj);
        }
        gObj = Addressables.InstantiateAsync("Worlds/GameMap/CampPart/Campsite/Buildings/" + buildName + ".prefab",transform.GetChild(0),false,true).WaitForCompletion();
        gEnter = gObj.transform.Find("Enter")?.gameObject;
        // Only the first Init positions the building; later calls leave its position alone.
        if (isFirst)
        {
            return;
        }

        RestPos();
        isFirst = true;
    }

    public void RestPos()
    {
        // A zero CampMapOrLight is replaced by (1, 1) in the shared map data; its x then selects
        // the config whose Pos list is indexed by talentID − 1.
        if (_world.MapData.CampMapOrLight == Vector2Int.zero)
        {
            _world.MapData.CampMapOrLight = Vector2Int.one;
        }
        Vector2 Pos = GlobalConfig.CampMapConfigs[_world.MapData.CampMapOrLight.x].Pos[talentID-1]; 
        transform.localPosition = new Vector3(Pos.x, Pos.y, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // gEnter is null when the prefab has no Enter child, and these ?. calls then do nothing.
        gEnter?.GetComponent<CampPartLightComp>()?.OnLightChanged();
        gEnter?.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        gEnter?.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _world.Messenger.Broadcast(GameMapWorldMsgID.Clickbuild_Camp,this);
    }
}

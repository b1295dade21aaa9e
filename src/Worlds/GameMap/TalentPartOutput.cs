/*
 * Drives the game map's talent panel through Messenger events. The constructor finds the
 * TalentPartPanel object and hides it, and OnEnable and OnDisable add and remove the handlers.
 * Clickbuild_Camp opens the panel for the clicked TalentID, places the upgrade box at that
 * building's Pos child and redraws one row of level icons from the record's TalentTree. The talent
 * is remembered so that a ClickTalentItem message can redraw it. A back-key handler exists only
 * between opening and Talent_Close.
 */
using EVLARO.Core;
using EVLARO.Play;
using Worlds.Battle;
using UnityEngine;

namespace Worlds.GameMap
{
    /// <summary>
    /// 天赋表Part输出端口
    /// </summary>
    public class TalentPartOutput : IPartOutput
    {
        private GameMapWorld _world;

        private TalentPartComps _comps;
        /// <summary>
        /// Talent last shown by resetAll. It becomes null after a ResetTalentTree message, so a
        /// later ClickTalentItem then redraws nothing.
        /// </summary>
        TalentID talentID;

        public TalentPartOutput(GameMapWorld world)
        {
            _world = world;

            //找到树结构节点
            _comps = GameObject.Find("TalentPartPanel").GetComponent<TalentPartComps>(); ;
            _comps.gameObject.SetActive(false);
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.CloseCampPanel, onCloseCampPanel);

            _world.Messenger.Add(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem);
            _world.Messenger.Add(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree);
            _world.Messenger.Add(GameMapWorldMsgID.Talent_Close, onTalent_Close);
            _world.Messenger.Add(GameMapWorldMsgID.Clickbuild_Camp, onClickBuild);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.CloseCampPanel, onCloseCampPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree);
            _world.Messenger.Remove(GameMapWorldMsgID.Talent_Close, onTalent_Close);
            _world.Messenger.Remove(GameMapWorldMsgID.Clickbuild_Camp, onClickBuild);
        }


        private void onTalent_Close(object obj)
        {
            _comps.gBox.SetActive(false);
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        private void onResetTalentTree(object obj)
        {
            resetAll(_world.MapData);
        }
        private void onClickTalentItem(object obj)
        {
            resetAll(_world.MapData,talentID);
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onTalent_Close(null);
        }

        private void resetAll(GameRecordData data, TalentID talent = null)
        {
            talentID = talent;

            if (talent==null)
            {
                return;
            }

            int[] key=data.TalentTree;

            _comps.Title.text = MultiLanguage.ToCL(((int)talent.talentName).ToString());
            // TalentTree is indexed by talentID minus one and holds the number of levels reached,
            // so talentID 3 reads key[2].
            int now = key[talent.talentID-1];
            bool boxstate = false;

            Transform Row = _comps.Row;


            // Child i of Row shows level i + 1. Type 1 marks owned levels, and type 2 marks the
            // next level when its star cost fits GetSurplusStar. Type 0 covers anything else and
            // gets the disabled icon. With now = 2 and four children, levels 1 and 2 are type 1,
            // level 3 is type 2 if affordable, and level 4 is type 0.
            for (int i = 0; i < Row.childCount; i++)
            {

                int lv = i + 1;
                TalentConfig config=_world.Part<TalentPart>()[talent.talentID,lv];

                int star = config.Stars;
                int type = 0;

                if (lv <= now)
                {
                    type = 1;                                                                                                               
                }
                else if (lv == now + 1 && star <= _world.Part<TalentPart>().GetSurplusStar())
                {
                    boxstate = true;
                    type = 2;
                    // Only level now + 1 can reach this branch, so the box is set up for at most
                    // one config and is hidden when none qualifies.
                    _comps.gBox.GetComponent<TalentPanelUpdate>().Init(config,_world);
                }

                string iconpath = type == 0 ? config.DisIcon : config.Icon;


                Row.GetChild(i).GetComponent<TalentItemComp>().Init($"Worlds/GameMap/TalentPart/Sprite/{iconpath}.png", type,config);

            }

            _comps.gBox.SetActive(boxstate);
        }


        private void onClickBuild(object obj)
        {
            _comps.gameObject.SetActive(true);
            TalentID building = (TalentID)obj;
            _comps.PanelEffect.Show();
            _comps.gBox.transform.position =building.gObj.transform.Find("Pos").transform.position;
            resetAll(_world.MapData,building);
            // Added here and removed in onTalent_Close, so the back key closes the panel only
            // while it is open.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 11);
            AudioManagerSource.I.PlayAsync("SFX_UI_13");
        }

        private void onCloseCampPanel(object obj)
        {
            _comps.gameObject.SetActive(false);
        }



        public void LogicUpdate()
        {
        }
    }
}

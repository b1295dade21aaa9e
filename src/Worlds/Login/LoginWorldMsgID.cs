namespace Worlds.Login
{
    public enum LoginWorldMsgID
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order. Inserting a member shifts every later
        /// id.
        /// </summary>
        OnClickLogin,//点击弹出登录界面
        
        DestroyRecord,//删除记录
        JoinRecord,//继续游戏
        CreateRecord,//创建新存档
        
         /*设置界面*/
        Setting_ShowPanel,//设置界面打开
        Setting_HidePanel,//设置界面关闭
        
        /*版本界面*/
        Version_ShowPanel,//版本界面打开
        Version_HidePanel,//版本界面关闭
        
        /*Wechat界面*/
        WeiXin_ShowPanel,//Wechat界面打开
        WeiXin_HidePanel,//Wechat界面关闭
        
        /*Qq界面*/
        QQ_ShowPanel,//Qq界面打开
        QQ_HidePanel,//Qq界面关闭
        
        PromptBox_ShowArchivePanel, //提示创建新存档界面
        PromptBox_ShowExitPanel,//提示退出界面
        PromptBox_HidePanel, //隐藏提示创建新存档界面
        
        //制作团队
        ProductionTeam_ShowPanel,//打开
        ProductionTeam_HidePanel,//关闭
        
        OnBackKey,//返回键
        
        UIMaskOpen,//遮罩开
        UIMaskClose,//遮罩关
        
        OpenHelpPanel,//打开帮助界面
    }
}

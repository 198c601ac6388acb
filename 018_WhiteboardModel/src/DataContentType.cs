namespace WhiteboardModel
{
    /// <summary>
    /// ThumbImg builds a drag payload only for StardardCard, Words, SingEvalCard and PoemCard.
    /// </summary>
    public enum DataContentType
    {
        StardardCard,//标准卡片数据
        Words,//词条数据
        StardardCardOnNetwork,//在线标准卡片数据
        SingEvalCard,//评测卡片
        PoemCard,//诗词卡片
        StardardCardCollection,//标准卡片集数据,
        PoemCardCollection,//诗词卡片集数据
        NetworkResourceIndexCollection//在线标准卡集
    }
}

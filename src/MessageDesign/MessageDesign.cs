namespace TorraLix.MessageDesign
{
    // 消息设计的命名空间（MainPage引用）；目前没有成员
}

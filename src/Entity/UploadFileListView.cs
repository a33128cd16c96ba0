namespace TorraLix.Entity.UploadFileListView
{
    // 上传文件一览的命名空间（MainPage引用）；目前没有成员
}

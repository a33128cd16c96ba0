namespace TorraLix.Entity.ProjectDynamicInputData
{
    // 项目动态输入数据的命名空间（MainPage引用）；目前没有成员
}

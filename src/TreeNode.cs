/*
 * Flat tree record linked to its parent by ParentId; Data holds a DWG path or frame.
 */
namespace TorraLix
{
    class TreeNode
    {
        public object Data { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public bool IsChecked = true;
    }
}

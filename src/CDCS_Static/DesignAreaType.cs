namespace CDCS_Static
{
    /// <summary>
    /// 设计区的显示：1 构件，2 图纸
    /// </summary>
    public static class DesignAreaType
    {
        public const int kMyDesignDwg = 1;
        public const int kAllMyDwg = 2;
    }
}

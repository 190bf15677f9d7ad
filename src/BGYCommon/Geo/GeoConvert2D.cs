namespace BGYCommon.Geo
{
    /// <summary>
    /// 单位换算
    /// </summary>
    public static class GeoConvert2D
    {
        /// <summary>
        /// 毫米转英尺（Revit 内部单位）
        /// </summary>
        public static double MTF_API(double mm)
        {
            return mm / 304.8;
        }
    }
}

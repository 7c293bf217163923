namespace WelviVio.HVAC.MultipePipeDim
{
    /// <summary>
    /// 多管标注窗体的设置
    /// </summary>
    public class MultipePipeDimData
    {
        /// <summary>
        /// 标注系统类型
        /// </summary>
        public bool SystemType { get; set; }

        /// <summary>
        /// 标注管径
        /// </summary>
        public bool PipeDiameter { get; set; }

        /// <summary>
        /// 标注标高
        /// </summary>
        public bool Level { get; set; }

        /// <summary>
        /// "带折线标注" / "不带折线标注"
        /// </summary>
        public string LineType { get; set; }

        public string PipeLevelType { get; set; }

        public string DuctLevelType { get; set; }

        public string CableTrayLevelType { get; set; }

        /// <summary>
        /// 标高前缀, "&lt;无&gt;" = none
        /// </summary>
        public string PipeLevelPrefix { get; set; }

        public string DuctLevelPrefix { get; set; }

        public string CableTrayLevelPrefix { get; set; }

        /// <summary>
        /// 标高显示正负号
        /// </summary>
        public bool ChkLevelShow { get; set; }

        /// <summary>
        /// 文字高度 (图纸 mm)
        /// </summary>
        public string strLTextHeight { get; set; }
    }
}

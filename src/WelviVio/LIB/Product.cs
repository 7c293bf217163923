using System.IO;

namespace WelviVio.LIB
{
    /// <summary>
    /// 产品信息
    /// </summary>
    public static class Product
    {
        /// <summary>
        /// This build is not the MEI PRO edition.
        /// </summary>
        public static bool IsMEIPRO()
        {
            return false;
        }

        /// <summary>
        /// 族文件目录: the "Family" folder next to the add-in assembly.
        /// </summary>
        public static string FamilyLocation
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Product).Assembly.Location), "Family"); }
        }
    }
}

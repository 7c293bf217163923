/*
 * Reads user settings from an XML file beside the add-in assembly, loaded once when a UserSetting
 * is created, and maps its DuctMark, Prefixes and Font elements into small setting objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 用户设置, read from UserSetting.xml next to the add-in assembly.
    /// </summary>
    public class UserSetting
    {
        /// <summary>
        /// A missing file makes construction throw.
        /// </summary>
        private readonly XElement m_root = XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(UserSetting).Assembly.Location), "UserSetting.xml")).Root;

        public DuctMarkSetting GetDuctMarkSetting()
        {
            // A missing attribute gives a null prefix, but a missing DuctMark element throws.
            return new DuctMarkSetting { DuctPrefix = (string)m_root.Element("DuctMark").Attribute("DuctPrefix") };
        }

        public List<PrefixSetting> GetAllPrefixSetting()
        {
            return m_root.Element("Prefixes").Elements("Prefix")
                .Select(e => new PrefixSetting { MaterialName = (string)e.Attribute("MaterialName"), PrefixValue = (string)e.Attribute("PrefixValue") })
                .ToList();
        }

        public CommonFont GetFontSetting()
        {
            // The double cast throws when LeadDistance is absent and parses invariant XML number
            // text such as 3.5.
            return new CommonFont { LeadDistance = (double)m_root.Element("Font").Attribute("LeadDistance") };
        }
    }

    public class DuctMarkSetting
    {
        public string DuctPrefix { get; set; }
    }

    /// <summary>
    /// 管材对应的管径前缀
    /// </summary>
    public class PrefixSetting
    {
        public string MaterialName { get; set; }

        public string PrefixValue { get; set; }
    }

    public class CommonFont
    {
        /// <summary>
        /// 引线距离 (mm)
        /// </summary>
        public double LeadDistance { get; set; }
    }
}

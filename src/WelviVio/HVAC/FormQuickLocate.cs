/*
 * A small fixed tool window lets the user choose two-point or box dimensioning, the text font and
 * the text height. CmdQuickLocate shows it modeless and reads rdoTwoPoint.Checked at the start of
 * every pick round.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 快速定位设置：标注方式、文字字体与字高
    /// </summary>
    public class FormQuickLocate : Form
    {
        /// <summary>
        /// Both radio buttons sit directly on the form, so WinForms keeps exactly one of them
        /// checked; two-point starts checked.
        /// </summary>
        public RadioButton rdoTwoPoint = new RadioButton { Text = "两点标注", Checked = true, Location = new Point(12, 12), AutoSize = true };
        public RadioButton rdoPickBox = new RadioButton { Text = "框选标注", Location = new Point(120, 12), AutoSize = true };
        public ComboBox cmbTextFont = new ComboBox { Location = new Point(80, 44), Width = 140 };
        public ComboBox cmbTextHeight = new ComboBox { Location = new Point(80, 76), Width = 140 };

        public FormQuickLocate()
        {
            Text = "快速定位";
            ClientSize = new Size(236, 110);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            cmbTextFont.Items.AddRange(LocateDimDate.FontFamily.ToArray());
            // The 宋体 font is preferred when the list has it, else the first entry is used, so
            // FontFamily must hold at least one item.
            cmbTextFont.Text = cmbTextFont.Items.Contains("宋体") ? "宋体" : LocateDimDate.FontFamily[0];
            cmbTextHeight.Items.AddRange(new object[] { "2.5", "3", "3.5", "4", "5" });
            // The combo keeps the default DropDown style, so the user can also type a height not
            // in the list.
            cmbTextHeight.Text = "3.5";
            Controls.AddRange(new Control[] { rdoTwoPoint, rdoPickBox,
                new Label { Text = "文字字体", Location = new Point(12, 48), AutoSize = true }, cmbTextFont,
                new Label { Text = "文字高度", Location = new Point(12, 80), AutoSize = true }, cmbTextHeight });
        }
    }
}

/*
 * A modeless, auto-sized tool window collects the multi-pipe tag settings: pick mode, which items
 * the tag shows, leader style, the elevation reference and prefix for pipes, ducts and cable
 * trays, the sign display and the text height. The controls are public so the command can read
 * them, and FormDataStruct copies their current state into a MultipePipeDimData. EscFlag is shared
 * with the command to decide whether an Esc ends it. SetFocusToRevit returns focus to the owner
 * handle given to the constructor.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using HYCodeBase.WinForm;

namespace WelviVio.HVAC.MultipePipeDim
{
    /// <summary>
    /// 多管标注设置窗体（非模态）
    /// </summary>
    public class MultipePipeForm : Form
    {
        /// <summary>
        /// The handle is kept only so SetFocusToRevit can find the owner window.
        /// </summary>
        private readonly WindowHandle m_hWndRevit;

        /// <summary>
        /// The table has two columns. AddRow adds a left and a right control, so each call fills
        /// the next row in order.
        /// </summary>
        private readonly TableLayoutPanel m_table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };

        /// <summary>
        /// 由命令在每次拾取前置为true；用户在Revit中按Esc取消拾取时为true则结束命令
        /// </summary>
        public bool EscFlag;

        /// <summary>
        /// rdoSelect and rdoTwoPoint share the table as their container, so WinForms keeps only one
        /// of them checked; two-point starts checked.
        /// </summary>
        public RadioButton rdoSelect = new RadioButton { Text = "选择对象", AutoSize = true };

        public RadioButton rdoTwoPoint = new RadioButton { Text = "两点选择", AutoSize = true, Checked = true };

        public CheckBox chkSystemType = new CheckBox { Text = "系统类型", AutoSize = true, Checked = true };

        public CheckBox chkPipeDiameter = new CheckBox { Text = "管径", AutoSize = true, Checked = true };

        public CheckBox chkLevel = new CheckBox { Text = "标高", AutoSize = true, Checked = true };

        /// <summary>
        /// DropDownList limits the text to the two items. MultipePipeIndependent tests it with
        /// Contains on the longer 不带折线标注, which the shorter 带折线标注 does not contain.
        /// </summary>
        public ComboBox cmbLineType = NewCombo(ComboBoxStyle.DropDownList, "带折线标注", "不带折线标注");

        /// <summary>
        /// Each elevation combo is a fixed list that starts at its first item.
        /// </summary>
        public ComboBox cmbPipeLevelType = NewLevelTypeCombo();

        /// <summary>
        /// Prefix combos are editable and start at their second item. Their text, including the
        /// &lt;无&gt; entry, is passed on through FormDataStruct unchanged.
        /// </summary>
        public ComboBox cmbPipeLevelPrefix = NewPrefixCombo();

        public ComboBox cmbDuctLevelType = NewLevelTypeCombo();

        public ComboBox cmbDuctLevelPrefix = NewPrefixCombo();

        public ComboBox cmbCableTrayLevelType = NewLevelTypeCombo();

        public ComboBox cmbCableTrayLevelPrefix = NewPrefixCombo();

        /// <summary>
        /// 标高前加正负号
        /// </summary>
        public CheckBox chkLevelShow = new CheckBox { Text = "标高显示正负号", AutoSize = true, Checked = true };

        /// <summary>
        /// 文字高度（图纸mm）
        /// </summary>
        public ComboBox cmbTextHeight = NewCombo(ComboBoxStyle.DropDown, "2.5", "3", "3.5", "4", "5");

        public MultipePipeForm(WindowHandle hWndRevit, ExternalCommandData commandData)
        {
            m_hWndRevit = hWndRevit;
            Text = "多管标注";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            AutoSize = true;
            // With GrowAndShrink the window takes the size of the table it holds.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            StartPosition = FormStartPosition.CenterScreen;
            // The height combo is editable, so its text can be any string. It starts at 3.5 and is
            // handed on unparsed as strLTextHeight.
            cmbTextHeight.Text = "3.5";
            AddRow(rdoSelect, rdoTwoPoint);
            AddRow(chkSystemType, chkPipeDiameter);
            AddRow(chkLevel, chkLevelShow);
            AddRow(NewLabel("引线样式"), cmbLineType);
            AddRow(NewLabel("管道标高"), cmbPipeLevelType);
            AddRow(NewLabel("管道标高前缀"), cmbPipeLevelPrefix);
            AddRow(NewLabel("风管标高"), cmbDuctLevelType);
            AddRow(NewLabel("风管标高前缀"), cmbDuctLevelPrefix);
            AddRow(NewLabel("桥架标高"), cmbCableTrayLevelType);
            AddRow(NewLabel("桥架标高前缀"), cmbCableTrayLevelPrefix);
            AddRow(NewLabel("文字高度(mm)"), cmbTextHeight);
            Controls.Add(m_table);
        }

        /// <summary>
        /// 窗体上的标注设置
        /// </summary>
        public MultipePipeDimData FormDataStruct
        {
            get
            {
                // Each read builds a new object from the controls' current state, so a copy taken
                // earlier does not follow later edits.
                return new MultipePipeDimData
                {
                    SystemType = chkSystemType.Checked,
                    PipeDiameter = chkPipeDiameter.Checked,
                    Level = chkLevel.Checked,
                    LineType = cmbLineType.Text,
                    PipeLevelType = cmbPipeLevelType.Text,
                    PipeLevelPrefix = cmbPipeLevelPrefix.Text,
                    DuctLevelType = cmbDuctLevelType.Text,
                    DuctLevelPrefix = cmbDuctLevelPrefix.Text,
                    CableTrayLevelType = cmbCableTrayLevelType.Text,
                    CableTrayLevelPrefix = cmbCableTrayLevelPrefix.Text,
                    ChkLevelShow = chkLevelShow.Checked,
                    strLTextHeight = cmbTextHeight.Text
                };
            }
        }

        /// <summary>
        /// 把焦点还给Revit主窗体。原做法调用Win32的SetFocus，Mono下不可用：
        /// 这里只在主窗体是托管窗口时把焦点交给它
        /// </summary>
        public void SetFocusToRevit()
        {
            // A null handle field, or a handle that is not a managed control in this process,
            // leaves focus unchanged.
            Control owner = m_hWndRevit == null ? null : Control.FromHandle(m_hWndRevit.Handle);
            if (owner != null)
            {
                owner.Focus();
            }
        }

        private void AddRow(Control left, Control right)
        {
            m_table.Controls.Add(left);
            m_table.Controls.Add(right);
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left };
        }

        private static ComboBox NewCombo(ComboBoxStyle style, params string[] items)
        {
            ComboBox combo = new ComboBox { DropDownStyle = style, Width = 120 };
            combo.Items.AddRange(items);
            // Every combo starts at its first item, so each one needs at least one item.
            combo.SelectedIndex = 0;
            return combo;
        }

        private static ComboBox NewLevelTypeCombo()
        {
            return NewCombo(ComboBoxStyle.DropDownList, "管中心标高", "上层管底标高", "下层管底标高");
        }

        private static ComboBox NewPrefixCombo()
        {
            ComboBox combo = NewCombo(ComboBoxStyle.DropDown, "<无>", "H", "h", "CL");
            // This overrides the first-item default that NewCombo set.
            combo.SelectedIndex = 1;
            return combo;
        }
    }
}

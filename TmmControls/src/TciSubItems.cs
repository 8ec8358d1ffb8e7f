using System;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using TmmControls.Utils;
using XsIsdbTmm;

namespace TmmControls.Utils
{
    /// <summary>
    /// Turns a number into the text that a cell shows; false when it can't.
    /// </summary>
    public delegate bool DecToTextHandler(decimal dec, ref string txt);

    /// <summary>
    /// Reads a number from the text that the user typed; false when it can't.
    /// </summary>
    public delegate bool TextToDecHandler(string txt, ref decimal dec);
}

namespace TmmControls
{
    /// <summary>
    /// The columns of the TS table, as TsParams lays them out.
    /// </summary>
    public enum TColumns
    {
        cPartial = 6,
        cEmergency = 7,
        cInfile = 8,
    }

    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

    /// <summary>
    /// A value that the user chose in a cell. A handler that keeps it sets Accepted; otherwise the
    /// cell goes back to its old value.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
        public bool Accepted { get; set; }
    }

    /// <summary>
    /// A caption in a header row.
    /// </summary>
    public class TciDummySubItem : TreeListViewSubItem
    {
        public TciDummySubItem(string caption)
        {
            Text = caption;
        }
    }

    /// <summary>
    /// A cell that shows a text.
    /// </summary>
    public class TciSubItemItemInfo : TreeListViewSubItem
    {
        public TciSubItemItemInfo(TreeListViewNode node, string itemInfo, int width)
        {
            Text = itemInfo;
        }

        public string ItemInfo
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>
    /// A cell with a check box, which its row flips (Toggle).
    /// </summary>
    public class TciSubItemCheckBox : TreeListViewSubItem
    {
        public TciSubItemCheckBox(TreeListViewNode node, bool checkState, int width, string tip)
        {
            CheckBoxVisible = true;
            Checked = checkState;
        }

        public bool CheckState
        {
            get { return Checked; }
            set { Checked = value; }
        }

        public bool Visible
        {
            get { return CheckBoxVisible; }
            set { CheckBoxVisible = value; }
        }
    }

    /// <summary>
    /// A cell with a number between min and max, edited in a number box. Setting Number raises no
    /// event; an edit raises ValueChanged with the new number as a decimal.
    /// </summary>
    public class TciSubItemUpDownNum : TreeListViewSubItem
    {
        private readonly NumericUpDown m_Editor = new NumberBox();
        private readonly DecToTextHandler m_DecToText;
        private readonly TextToDecHandler m_TextToDec;
        private decimal m_Number;
        private bool m_Setting;

        public event ValueChangedEventHandler ValueChanged;

        public TciSubItemUpDownNum(TreeListViewNode node, decimal number, decimal min, decimal max, int width,
                                   string tip, DecToTextHandler decToText, TextToDecHandler textToDec = null)
        {
            m_DecToText = decToText;
            m_TextToDec = textToDec;
            m_Editor.Minimum = min;
            m_Editor.Maximum = max;
            Number = number;
            m_Editor.ValueChanged += OnEditorValueChanged;
            m_Editor.Validating += OnEditorValidating;
            Control = m_Editor;
        }

        /// <summary>
        /// Whether the number box is shown when the cell is not being edited.
        /// </summary>
        public bool ShowControl { get; set; }

        public decimal Number
        {
            get { return m_Number; }
            set
            {
                m_Number = value;
                m_Setting = true;
                m_Editor.Value = Math.Min(m_Editor.Maximum, Math.Max(m_Editor.Minimum, value));
                m_Setting = false;
                string txt = value.ToString();
                if (m_DecToText == null || !m_DecToText(value, ref txt))
                    txt = value.ToString();
                Text = txt;
            }
        }

        private void OnEditorValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            decimal dec = 0;
            if (m_TextToDec != null && m_TextToDec(m_Editor.Text, ref dec))
                m_Editor.Value = Math.Min(m_Editor.Maximum, Math.Max(m_Editor.Minimum, dec));
        }

        private void OnEditorValueChanged(object sender, EventArgs e)
        {
            if (m_Setting)
                return;
            ValueChangedEventArgs args = new ValueChangedEventArgs(m_Editor.Value);
            if (ValueChanged != null)
                ValueChanged(this, args);
            Number = args.Accepted ? m_Editor.Value : m_Number;
        }

        /// <summary>
        /// A number box that takes what was typed when it is left, as Return makes it do, before
        /// the list hides it.
        /// </summary>
        private class NumberBox : NumericUpDown
        {
            protected override void OnLeave(EventArgs e)
            {
                ValidateEditText();
                base.OnLeave(e);
            }
        }
    }

    /// <summary>
    /// A cell with one of a list of values, chosen by its label in a drop-down list. Setting the
    /// value raises no event; a choice raises ValueChanged with the chosen value.
    /// </summary>
    public class TciSubItemChoice : TreeListViewSubItem
    {
        private readonly ComboBox m_Editor = new ComboBox();
        private object[] m_Values = new object[0];
        private object m_Value;
        private bool m_Setting;

        public event ValueChangedEventHandler ValueChanged;

        public TciSubItemChoice()
        {
            m_Editor.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Editor.SelectedIndexChanged += OnEditorSelectedIndexChanged;
            Control = m_Editor;
        }

        /// <summary>
        /// Whether the drop-down list is shown when the cell is not being edited.
        /// </summary>
        public bool ShowControl { get; set; }

        /// <summary>
        /// Sets the values to choose from, their labels and the value chosen.
        /// </summary>
        public void Init(TreeListViewNode node, object[] values, string[] labels, object value, int width, string tip)
        {
            m_Values = values;
            m_Setting = true;
            m_Editor.Items.Clear();
            m_Editor.Items.AddRange(labels);
            m_Setting = false;
            Value = value;
        }

        protected object Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                int index = Array.IndexOf(m_Values, value);
                m_Setting = true;
                m_Editor.SelectedIndex = index;
                m_Setting = false;
                Text = index >= 0 ? (string)m_Editor.Items[index] : Convert.ToString(value);
            }
        }

        private void OnEditorSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Setting || m_Editor.SelectedIndex < 0)
                return;
            ValueChangedEventArgs args = new ValueChangedEventArgs(m_Values[m_Editor.SelectedIndex]);
            if (ValueChanged != null)
                ValueChanged(this, args);
            Value = args.Accepted ? args.Value : m_Value;
        }
    }

    public class TciSubItemLayerModulation : TciSubItemChoice
    {
        public TciSubItemLayerModulation(TreeListViewNode node, tIsdbtModulation modulation, int width, string tip)
        {
            Init(node, new object[] { tIsdbtModulation.dqpsk, tIsdbtModulation.qpsk, tIsdbtModulation.qam16, tIsdbtModulation.qam64 },
                 new string[] { "DQPSK", "QPSK", "16QAM", "64QAM" }, modulation, width, tip);
        }

        public tIsdbtModulation Modulation
        {
            get { return (tIsdbtModulation)Value; }
            set { Value = value; }
        }
    }

    public class TciSubItemLayerCodeRate : TciSubItemChoice
    {
        public TciSubItemLayerCodeRate(TreeListViewNode node, tIsdbtCodeRate codeRate, int width, string tip)
        {
            Init(node, new object[] { tIsdbtCodeRate.code_rate_1_2, tIsdbtCodeRate.code_rate_2_3, tIsdbtCodeRate.code_rate_3_4,
                                      tIsdbtCodeRate.code_rate_5_6, tIsdbtCodeRate.code_rate_7_8 },
                 new string[] { "1/2", "2/3", "3/4", "5/6", "7/8" }, codeRate, width, tip);
        }

        public tIsdbtCodeRate CodeRate
        {
            get { return (tIsdbtCodeRate)Value; }
            set { Value = value; }
        }
    }

    /// <summary>
    /// Labelled for mode 1 until TciLayerNode.SetMode gives the labels of the mode.
    /// </summary>
    public class TciSubItemLayerTimeIntlv : TciSubItemChoice
    {
        public TciSubItemLayerTimeIntlv(TreeListViewNode node, tIsdbtTimeInterleaving timeInterleaving, int width, string tip)
        {
            Init(node, new object[] { tIsdbtTimeInterleaving.eI0, tIsdbtTimeInterleaving.eI1, tIsdbtTimeInterleaving.eI2,
                                      tIsdbtTimeInterleaving.eI3 },
                 new string[] { "I = 0", "I = 4", "I = 8", "I = 16" }, timeInterleaving, width, tip);
        }

        public tIsdbtTimeInterleaving TimeInterleaving
        {
            get { return (tIsdbtTimeInterleaving)Value; }
            set { Value = value; }
        }
    }

    public class TciSubItemTsBcType : TciSubItemChoice
    {
        public TciSubItemTsBcType(TreeListViewNode node, tIsdbtBroadcastType bcType, int width, string tip)
        {
            Init(node, new object[] { tIsdbtBroadcastType.b0, tIsdbtBroadcastType.b1, tIsdbtBroadcastType.b2 },
                 new string[] { "TV", "Sound", "Multimedia" }, bcType, width, tip);
        }

        public tIsdbtBroadcastType BcType
        {
            get { return (tIsdbtBroadcastType)Value; }
            set { Value = value; }
        }
    }
}

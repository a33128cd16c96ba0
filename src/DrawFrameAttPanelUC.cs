/*
 * Builds a vertical form for editing drawing-frame attributes, with one horizontal row for each
 * attribute definition. Each row holds a label and one or more editors. A stored value with
 * attributeType 0 gets a text box, any other type gets a combo box of signers read from JSON, and
 * an attribute with no stored value gets a default text box. Every editor's Tag holds its
 * attribute key. PasteAttributeValue and getDrawframeAtts walk the rows and match on that Tag to
 * write values in and read them out. The scale, specialty and drawing-number text boxes are kept
 * in fields so callers can reach them.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Util;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    class DrawFrameAttPanelUC : StackPanel
    {
        /// <summary>
        /// Attribute definitions; InitInnerComponents builds one row for each entry, in list order.
        /// </summary>
        private List<DrawframeAttribute> attributeList;//将全部的图框属性传过来
        /// <summary>
        /// Stored values matched to definitions by comparing attributeKey with
        /// drawframeAttributeName; when this list is null the panel stays empty.
        /// </summary>
        private List<DrawFrameAttrDataForDwgFile> drawFrameAttrDateList;//传过来的图纸包图框属性值
        private string scale;
        private TextBox scaleTextBox;
        private TextBox specialtyTextBox;
        private TextBox drawNoTextBox ;
        public string Scale
        {
            get { return scale; }
            // Pushes the value into the scale text box and disables it. That box is assigned only
            // when the 比例 attribute had no stored value, or when a caller sets ScaleTextBox;
            // otherwise only the field changes.
            set { scale = value ; 
                if (scaleTextBox != null)
                {
                    this.scaleTextBox.Text = scale;
                    this.scaleTextBox.IsEnabled = false;
                }

            }
        }
        public TextBox ScaleTextBox
        {
            get { return scaleTextBox; }
            set { this.scaleTextBox = value; }
        }

        public TextBox SpecialtyTextBox
        {
            get { return specialtyTextBox; }
            set { this.specialtyTextBox = value; }
        }

      
        public ProjectInfoInMainpage projectInfo { get; set; }

        public DrawFrameAttPanelUC(ProjectInfoInMainpage prInfo, List<DrawframeAttribute> attributeList, List<DrawFrameAttrDataForDwgFile> drawFrameAttrDateList)
        {
            this.attributeList = attributeList;
            this.drawFrameAttrDateList = drawFrameAttrDateList;
            projectInfo = prInfo;
            InitInnerComponents();
        }

        private void InitInnerComponents()
        {
            // attributeList is not checked, so it must be non-null whenever the data list is
            // non-null.
            if (drawFrameAttrDateList == null) return;
            foreach (DrawframeAttribute frameAttribute in attributeList)
            {

                StackPanel hp = new StackPanel();
                hp.Orientation = Orientation.Horizontal;
                Label label = new Label();
                label.Content = frameAttribute.drawframeAttributeName+" : ";
                label.Margin= new Thickness(2,10,0,0);
                label.MinWidth = 100; label.MinHeight = 30;
                hp.Children.Add(label);
                // Every stored entry whose key matches adds its own editor, so duplicate keys put
                // several editors in one row. hasValue only decides whether the fallback box is
                // added.
                bool hasValue = false;
                foreach (DrawFrameAttrDataForDwgFile dataAtt in drawFrameAttrDateList)
                {
                       if (frameAttribute.drawframeAttributeName.Equals(dataAtt.attributeKey))
                    {
                        hasValue = true;
                        // Type 0 is plain text; any other type is treated as a JSON array of
                        // SignatureUser.
                        if (dataAtt.attributeType==0)
                        {
                            TextBox tb = new TextBox();
                            tb.Text = CommonUtil.objToStr(dataAtt.attributeValue);
                            // The Tag is the lookup key that PasteAttributeValue and
                            // getDrawframeAtts read back, so every editor must have one.
                            tb.Tag = CommonUtil.objToStr(dataAtt.attributeKey);
                            tb.Width = 210; tb.Margin = new Thickness(3, 10, 0, 0);
                            hp.Children.Add(tb);
                            if (frameAttribute.drawframeAttributeName == "专业")
                            {
                                // Kept so callers can read or change the specialty text through
                                // SpecialtyTextBox.
                                specialtyTextBox = tb;
                            }
                            // 设计阶段默认值给
                            if (frameAttribute.drawframeAttributeName == "设计阶段")
                            {
                                // Runs after the stored text is set, so for the matching phase it
                                // overwrites the stored value.
                                SetDesignPhase(tb);
                            }
                        }
                        else
                        {
                            // 从dataAtt.attributeValue里找到对应的签名人的列表
                            List<SignatureUser> signatureList = JsonConvert.DeserializeObject<List<SignatureUser>>(CommonUtil.objToStr(dataAtt.attributeValue)) ?? new List<SignatureUser>();
                            // 赋值给combobox
                            ComboBox cb = new ComboBox();
                            cb.Width = 210; cb.Margin = new Thickness(3, 10, 0, 0);
                            // A null deserialization result was replaced with an empty list, so
                            // ItemsSource is always a List<SignatureUser>; PasteAttributeValue
                            // relies on this when it casts ItemsSource back.
                            cb.ItemsSource = signatureList;
                            cb.Tag = CommonUtil.objToStr(dataAtt.attributeKey);
                            cb.DisplayMemberPath = "userDisplayName";
                            // Shows the first signer by default.
                            cb.SelectedIndex = 0;
                          
                            hp.Children.Add(cb);
                        }
                    }
                }
                
                // A definition with no stored value gets one text box, tagged with the definition
                // name instead of a data key.
                if (!hasValue )
                {
                    TextBox tb = new TextBox();
                    tb.Width = 210; tb.Margin = new Thickness(3, 10, 0, 0);
                    // 默认的 空值 操作
                    string draftname = frameAttribute.drawframeAttributeName;
                    if (frameAttribute.drawframeAttributeName.Equals("比例")) {
                        // This is the only place the panel assigns scaleTextBox itself, which is
                        // why the Scale setter can find no box when 比例 had a stored value.
                        this.scaleTextBox = tb;
                    } else if (draftname.Equals("图号")) {
                        this.drawNoTextBox = tb;
                    } else if (draftname.Equals("出图时间1")) {
                        // Defaults to the current year and month as four digits, a dot, then two
                        // digits.
                        tb.Text = DateTime.Now.ToString("yyyy.MM");
                    } else if (draftname.Equals("版号1")) {
                        tb.Text = "1";
                    } else {
                        tb.Text = "";
                    }
                    tb.Tag = CommonUtil.objToStr(frameAttribute.drawframeAttributeName);
                    
                    hp.Children.Add(tb);
                }
                this.Children.Add(hp);
            }
        }
        private void SetDefaultValue()
        {
        }

        public void PasteAttributeValue(Dictionary<string, string> PickedAttsDict)
        {
            // A null or empty dictionary changes nothing.
            if (PickedAttsDict == null || PickedAttsDict.Count == 0) return;
            // Every child is cast to StackPanel, which holds because InitInnerComponents adds only
            // row panels; adding any other child type here would throw InvalidCastException.
            foreach (StackPanel sp in this.Children)
            {
                foreach (UIElement ui in sp.Children)
                {
                    if (ui is TextBox)
                    {
                        TextBox textBox = ui as TextBox;
                        if (PickedAttsDict.Keys.Contains<string>(textBox.Tag.ToString()))
                        {
                            textBox.Text = PickedAttsDict[textBox.Tag.ToString()];
                            if (textBox.Tag.ToString() == "比例")
                            {
                                // Goes through Scale so the pasted scale also disables the box.
                                this.Scale = textBox.Text;
                            }
                        }
                    }

                    else if (ui is ComboBox)
                    {
                        ComboBox comb = ui as ComboBox;
                        if (PickedAttsDict.Keys.Contains<string>(comb.Tag.ToString()))
                        {
                            SignatureUser user = new SignatureUser();
                            string value = PickedAttsDict[comb.Tag.ToString()];

                            user.userDisplayName = value;                        
                            // The picked name is appended as a new signer. ItemsSource is reset to
                            // null and back because a plain List raises no change notification,
                            // and without the reset the combo box would not show the new entry.
                            List<SignatureUser> signatureList = (List<SignatureUser>)comb.ItemsSource;
                            signatureList.Add(user);
                            comb.ItemsSource = null;
                            comb.ItemsSource = signatureList;
                            // Each paste appends another entry, so pasting the same name twice
                            // leaves two list items with that name.
                            comb.SelectedItem = user;
                        }
                    }
                }
            }
        }

        public Hashtable getDrawframeAtts()
        {
            // Returns null rather than an empty table when the panel has no rows.
            if (this.Children == null || this.Children.Count == 0) return null;
            Hashtable di = new Hashtable();
            UIElementCollection uis = this.Children;
            foreach (StackPanel sp in uis )
            {
                foreach (UIElement ui in sp.Children)
                {
                    if (ui is TextBox)
                    {
                        TextBox textBox = ui as TextBox;
                        // Hashtable.Add throws ArgumentException if two editors share a Tag, which
                        // happens when one key appears twice in the stored values.
                        di.Add(textBox.Tag, textBox.Text.Trim());
                    }
                    else if (ui is ComboBox)
                    {
                        ComboBox comb = ui as ComboBox;
                        // Text gives the shown userDisplayName of the selected signer, not the
                        // SignatureUser object.
                        di.Add(comb.Tag, comb.Text);
                    }
                }
            }
            return di;
        }

        // 设计阶段的默认值设置
        private void SetDesignPhase(TextBox tb)
        {
            // Only the 施工图 phase sets a default; for any other phase the text box keeps its stored
            // text.
            string phaseName = projectInfo.PhaseName;
            if (phaseName != "施工图") return;
            string packetname = projectInfo?.ProjectPacket?.projectPacketName;
            if (packetname == "深化及报批")
            {
                tb.Text = "报批";
            }
            else if (packetname == "初设")
            {
                tb.Text = "初设";
            }
            else if (packetname == "报审图" || packetname == "后期服务")
            {
                tb.Text = "施工图";
            }
            else
            {
                // A packet name outside the three branches clears the stored text, for example a
                // packet named 后期服务 gives 施工图 while an unlisted one gives an empty box.
                tb.Text = "";
            }
        }
    }
}

/*
 * Lists the settings of kind Info that are marked Visible, for the manager's power source
 * identifier and product code. Each row uses the setting's Title as its text and its Name as the
 * key. Rows start ticked when the setting's value is true. Toggling a row writes the checked state
 * into the matching Info setting, and then the base event is raised.
 */
using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    public class ViewSpecialAttributeList : ViewAttributeList
    {
        public ViewSpecialAttributeList()
            : base()
        {
        }

        /// <summary>
        /// The caption is set after the base call and is built from the grandparent's Text.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                this.Text = String.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_SPECIAL_PROPERTIES_VISIBILITY"), this.Parent.Parent.Text);
            }
        }

        /// <summary>
        /// Keys that match no setting, or match a setting of another kind, are ignored, but the
        /// base event is raised in every case.
        /// </summary>
        protected override void OnAttributeCheckedChanged(object sender, AttributeEventArgs e)
        {
            ArcitecSettings settings = new ArcitecSettings(Config.GetConfig(Manager.PowerSourceIdentifier, Manager.ProductCode).Settings);

            Setting setting = settings.Find(e.Key);
            if (setting != null && setting.SettingsKind == SettingsKind.Info)
            {
                setting.Value = e.Checked;
            }

            base.OnAttributeCheckedChanged(sender, e);
        }

        /// <summary>
        /// A row is ticked exactly when GetValue yields true. Settings of other kinds, or hidden
        /// ones, get no row.
        /// </summary>
        public void FillListWithSpecialProperties()
        {
            List<string> check = new List<string>();
            List<ListViewItem> modifyableItemsInWeldingData = new List<ListViewItem>();
            ListViewItem newItem;
            bool value;

            ArcitecSettings settings = new ArcitecSettings(Config.GetConfig(Manager.PowerSourceIdentifier, Manager.ProductCode).Settings);
            foreach (Setting setting in settings)
            {
                if (setting.SettingsKind == SettingsKind.Info && setting.Visible)
                {
                    newItem = new ListViewItem(setting.Title);
                    newItem.Tag = setting.Name;
                    modifyableItemsInWeldingData.Add(newItem);

                    setting.GetValue(out value);
                    if (value)
                    {
                        check.Add(setting.Name);
                    }
                }
            }

            FillList(modifyableItemsInWeldingData);
            SelectedAttributes = check;
        }
    }
}

/*
 * Lists the tuning parameter keys reported by the manager as checkable rows and ticks those found
 * in the configuration's TuningKeys. As each row is toggled, its key is added to or removed from
 * TuningKeys.
 */
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Text;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    public class ViewTuningAttributeList : Arcitec.ViewAttributeList
    {
        public ViewTuningAttributeList()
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
                this.Text = String.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_TUNING_ATTRIBUTES"), this.Parent.Parent.Text);
            }
        }

        /// <summary>
        /// TuningKeys is updated before the base call, so subscribers to AttributeCheckedChanged
        /// run after the change.
        /// </summary>
        protected override void OnAttributeCheckedChanged(object sender, AttributeEventArgs e)
        {
            if (e.Checked)
            {
                Config.GetConfig(Manager.PowerSourceIdentifier, Manager.ProductCode).TuningKeys.Add(e.Key);
            }
            else
            {
                Config.GetConfig(Manager.PowerSourceIdentifier, Manager.ProductCode).TuningKeys.Remove(e.Key);
            }

            base.OnAttributeCheckedChanged(sender, e);
        }

        /// <summary>
        /// Each row's text is the resource string for the key's resource id, and its Tag is the
        /// key, which SelectedAttributes matches against TuningKeys.
        /// </summary>
        public void FillListWithTuningData()
        {
            List<ListViewItem> modifyableItemsInWeldingData = new List<ListViewItem>();
            ListViewItem newItem;
            ArcitecResourceHelper arcitecResourceHelper = new ArcitecResourceHelper();
            string resourceId;

            foreach (string key in Manager.GetTuningParamKeys())
            {
                arcitecResourceHelper.GetParamResourceId(key, out resourceId);
                newItem = new ListViewItem(ResourceManager.GetString(resourceId));
                newItem.Tag = key;

                modifyableItemsInWeldingData.Add(newItem);
            }

            FillList(modifyableItemsInWeldingData);
            // Only rows whose key appears in TuningKeys are ticked, and keys in TuningKeys that
            // have no row are ignored.
            SelectedAttributes = Config.GetConfig(Manager.PowerSourceIdentifier, Manager.ProductCode).TuningKeys;
        }
    }
}

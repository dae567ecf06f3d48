using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System.Collections.Generic;
using System.Text;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    public class ViewMenuOptionsAttributeList : Arcitec.ViewAttributeList
    {
        public ViewMenuOptionsAttributeList()
            : base()
        {
        }

        /// <summary>
        /// Provides access to the cancel item.
        /// </summary>
        public MenuItem CancelItem
        {
            get { return base.CancelItem; }
        }

        /// <summary>
        /// Gets a list with weld data attributes and fills the list box with values
        /// and tags and handles check marks.
        /// </summary>
        /// <param name="visibleAttributes">A list of all attributes that shall be checked.</param>
        public void FillListWithMenuOptionsAttributes(List<string> visibleAttributes)
        {
            List<ListViewItem> modifyableItemsInWeldingData = new List<ListViewItem>();
            ListViewItem newItem;
            ArcitecResourceHelper arcitecResourceHelper = new ArcitecResourceHelper();
            string resourceId;

            foreach (string key in Manager.GetNumericParamKeys())
            {
                arcitecResourceHelper.GetParamResourceId(key, out resourceId);
                newItem = new ListViewItem(ResourceManager.GetString(resourceId));
                newItem.Tag = key;

                modifyableItemsInWeldingData.Add(newItem);
            }

            FillList(modifyableItemsInWeldingData);
            SelectedAttributes = visibleAttributes;
        }
    }
}

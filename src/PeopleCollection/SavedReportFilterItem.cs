/*
 * Models a report filter that round-trips through XML rather than through the data service.
 * ParseXml builds one from a DynamicFilter element, and ToXMLElement writes it back under an
 * IndividualsDynamicFilter root; both convert each item through SavedReportDynamicFilterItemVM. Up
 * to four optional colours live in Colors and are also exposed as Color1 to Color4. Save and
 * RefreshFilterItemsFromDataService are overridden with empty bodies, so calls to them have no
 * effect on this type.
 */
#region Imports

using System;
using System.Drawing;
using System.Xml;
using FTM.Data.DB;
using FTM.Data.DF.DataObjectProvider;
using FTM.Shared;

using DataManager = MyFamily.Shared.Interfaces.IDataService;

#endregion

namespace FTM.UI.Common.PeopleCollection
{
    #region Explanatory notes

    /// <summary>   SavedReportFilterItem class.
    /// 
    ///     There are two kind of filters:
    ///     a) "Local" filters, which are not stored to database. They are built locally and then
    ///     applied. They are identified by their FilterGroupId = 0
    ///
    ///     b) "Standard" filters, which are stored to database, and can be retrieved by their names.
    ///     They are identified by their FilterGroupId > 0
    ///
    /// </summary>

    #endregion
	public class SavedReportFilterItem : FilterItem
	{
        /// <summary>
        /// Copies an existing filter and keeps its title.
        /// </summary>
        public SavedReportFilterItem(FilterItem src) : base(src, src.FilterTitle) { }

        #region XML-related members

        private const string DynamicFilterRootElement = "IndividualsDynamicFilter";
        private const string DynamicFilterElement = "DynamicFilter";

        /// <summary>
        /// Group id 0 marks the item as a local filter.
        /// </summary>
        public SavedReportFilterItem(string filterTitle = "", bool isFrozen = false,
            DynamicFilterType filterType = DynamicFilterType.Individual) :
            base(0, filterTitle)
        {
            IsFrozen = isFrozen;
            FilterType = filterType;
        }

        /// <summary>
        /// Throws unless the element is named DynamicFilter. isFrozen is true unless the attribute
        /// is exactly "0", so a missing attribute means frozen. type accepts an enum name or number
        /// and defaults to 0. filterID is not read, so the result always has group id 0.
        /// </summary>
        public static SavedReportFilterItem ParseXml(XmlNode xmlElement, DataManager dataService = null)
        {
            if (xmlElement.Name != DynamicFilterElement) throw new ArgumentException("Wrong XML element xmlElement");
            bool isFrozen = xmlElement.Attributes["isFrozen"]?.Value != "0";
            DynamicFilterType filterType = (DynamicFilterType)Enum.Parse(typeof(DynamicFilterType), xmlElement.Attributes["type"]?.Value ?? "0");

            var ret = new SavedReportFilterItem(xmlElement.Attributes["name"]?.Value ?? "", isFrozen, filterType);

            for (int i = 0; i < ret.Colors.Length; i++)
            {
                // color1 to color4 hold decimal ARGB integers. Missing or empty attributes leave
                // that slot null.
                string color = xmlElement.Attributes[$"color{i+1}"]?.Value;
                if (!string.IsNullOrEmpty(color))
                    ret.Colors[i] = Color.FromArgb(Convert.ToInt32(color));
            }

            foreach (XmlNode item in xmlElement.SelectNodes("FilterItem"))
                ret.AddItem(SavedReportDynamicFilterItemVM.ParseXml(item, dataService, 0));

            return ret;
        }

        /// <summary>
        /// Builds in a fresh XmlDocument on each call, so the returned element belongs to that
        /// document and must be imported before it can be appended elsewhere. Only non-null colour
        /// slots are written.
        /// </summary>
        public XmlElement ToXMLElement()
        {
            var xmldoc = new XmlDocument();
            var root = xmldoc.CreateElement(DynamicFilterRootElement);
            xmldoc.CreateElement("filterItems");

            var eFilter = xmldoc.CreateElement(DynamicFilterElement);
            eFilter.SetAttribute("filterID", FilterGroupId.ToString());
            eFilter.SetAttribute("name", FilterTitle);
            eFilter.SetAttribute("type", ((int)FilterType).ToString());
            eFilter.SetAttribute("isFrozen", (IsFrozen ? 1 : 0).ToString());

            for (int i = 0; i < Colors.Length; i++)
            {
                if (Colors[i] != null)
                    eFilter.SetAttribute($"color{i+1}", Colors[i].Value.ToArgb().ToString());
            }

            foreach (var item in Items)
            {
                // OrderNum is copied onto the wrapper so the item's order is kept in the output.
                var itemVM = new SavedReportDynamicFilterItemVM(item)
                {
                    OrderNum = item.OrderNum
                };
                if (itemVM != null) eFilter.AppendChild(itemVM.ToXMLElement(xmldoc));
            }

            root.AppendChild(eFilter);
            return root;
        }
        #endregion 

        #region Properties

        public Color? Color1
        {
            get { return Colors[0]; }
            set { Colors[0] = value; }
        }
        public Color? Color2
        {
            get { return Colors[1]; }
            set { Colors[1] = value; }
        }
        public Color? Color3
        {
            get { return Colors[2]; }
            set { Colors[2] = value; }
        }
        public Color? Color4
        {
            get { return Colors[3]; }
            set { Colors[3] = value; }
        }
        /// <summary>
        /// A fixed four-slot array. The Color properties index into it, and both XML methods loop
        /// over its length.
        /// </summary>
        public Color?[] Colors = new Color?[4];

        #endregion

        #region Methods

        /// <summary>
        /// Left empty, so saving this item writes nothing through the data service.
        /// </summary>
        public override void Save(DataManager dataService, bool needForceRefresh = false)
        {
        }

        public override void RefreshFilterItemsFromDataService(DataManager dataService)
        {
        }

        #endregion
    }
}

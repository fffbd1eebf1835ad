/*
 * Reads and writes one dynamic filter item as a FilterItem XML element for saved reports. ParseXml
 * rebuilds the item from the element's attributes and JSON text, and ToXMLElement writes them
 * back, adding a snapshot of the matched person ids when the include id is positive. Save is
 * overridden with an empty body, so this type does not persist through the filter id path.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FTM.Data.DB;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;

namespace FTM.UI.Common.PeopleCollection
{
    public class SavedReportDynamicFilterItemVM : DynamicFilterItemVM
    {
        public SavedReportDynamicFilterItemVM(DynamicFilterItemVM src) : base(src)
        {
        }

        public override void Save(int filterId)
        {
        }

        /// <summary>
        /// All four attributes must exist, since each is read with .Value; includeFilter is true
        /// only for "1", and TableIDMask is read as a 64-bit number and cast to the enum. The item
        /// is built with id -1 and an empty description.
        /// </summary>
        public static SavedReportDynamicFilterItemVM ParseXml(XmlNode xmlNode, IDataService dataService, int parentId)
        {
            if (xmlNode.Name != "FilterItem")
            {
                throw new ArgumentException("Wrong XML node xmlNode");
            }

            var dds = dataService;
            var id = -1;
            var jsonSearchString = xmlNode.InnerText;
            var description = String.Empty;
            var operationId = Convert.ToInt32(xmlNode.Attributes["operationID"].Value);
            var includeId = Convert.ToInt32(xmlNode.Attributes["includeID"].Value);
            var includeFilter = xmlNode.Attributes["includeFilter"].Value == "1";
            var tableIDMask =
                (TableIDMask)Convert.ToInt64(xmlNode.Attributes["TableIDMask"].Value);

            return new SavedReportDynamicFilterItemVM(new DynamicFilterItemVM(dds, id, jsonSearchString, description,
                operationId,
                includeId, includeFilter,
                parentId, tableIDMask, -1));
        }

        public XmlElement ToXMLElement(XmlDocument documentContext = null)
        {
            // The element is created but not appended; the caller must add it to the same document
            // it came from.
            var doc = documentContext ?? new XmlDocument();

            var elem = doc.CreateElement("FilterItem");
            elem.SetAttribute("operationID", this.OperationId.ToString());
            elem.SetAttribute("includeID", this.IncludeId.ToString());
            elem.SetAttribute("includeFilter", this.IsInclude ? "1" : "0");
            elem.SetAttribute("orderNum", this.OrderNum.ToString());
            elem.SetAttribute("TableIDMask",
                ((long) this.InvalidatingTables).ToString());
            elem.InnerText = JsonConvert.SerializeObject(this.Json);

            if (this.IncludeId > 0)
            {
                List<int> personIds;

                // A negative ItemId fetches persons by running the item's Sql with the include
                // flag as 1 or 0; otherwise they come from the list stored for that item id.
                if (this.ItemId < 0)
                {
                    var sqlParams = new List<Tuple<string, int>>();
                    sqlParams.Add(Tuple.Create<string, int>(this.Sql, this.IsInclude ? 1 : 0));

                    personIds = _dataService.GetPersonsFromFilterData(sqlParams);
                }
                else
                {
                    personIds = _dataService.GetPersonsFromFilterItemList(this.ItemId);
                }

                var innerListElem = doc.CreateElement("personList");
                elem.AppendChild(innerListElem);

                // One personListEntry per returned id, in the order returned.
                personIds.ForEach(id =>
                {
                    var entryElem = doc.CreateElement("personListEntry");
                    entryElem.SetAttribute("ID", id.ToString());
                    innerListElem.AppendChild(entryElem);
                });
            }

            return elem;
        }
    }
}

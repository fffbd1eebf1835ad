/*
 * Carries a dynamic filter item inside a saved report, which belongs to no filter, so saving to a
 * filter does nothing. ParseXml builds an item from a "FilterItem" XML node and ToXMLElement
 * writes one back. ToXMLElement puts the Json property into the inner text, while ParseXml reads
 * the inner text as the SQL. When IncludeId is positive, the written element also carries the
 * matching person ids, fetched from the data service.
 */
using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;
using System.Xml;
using System.Windows;
using FTM.Data.DB;
using Newtonsoft.Json;
using FTM.UI.FilterForm;

namespace FTM.UI.Common.PeopleCollection
{
    public class SavedReportDynamicFilterItemVM : DynamicFilterItemVM
    {
        public SavedReportDynamicFilterItemVM(DynamicFilterItemVM src)
            : base(src)
        {

        }

        public override void Save(int filterId)
        {
            //do nothing. saved reports people do not belong to any filter.
        }

        public static SavedReportDynamicFilterItemVM ParseXml(XmlNode xmlNode, IDataService dataService, int parentId)
        {
            if (xmlNode.Name != "FilterItem")
            {
                throw new ArgumentException("Wrong XML node xmlNode");
            }

            IDataService serviceToUse = dataService;
            int id = -1;

            string sql = xmlNode.InnerText;
            string param1 = string.Empty;
            // Each attribute must exist: a missing one gives a null node and a
            // NullReferenceException, and non-numeric text makes Convert throw FormatException.
            int operationId = Convert.ToInt32(xmlNode.Attributes["operationID"].Value);
            int includeId = Convert.ToInt32(xmlNode.Attributes["includeID"].Value);
            // Only the exact text "1" means include; "0", "true" or anything else gives false.
            bool include = (xmlNode.Attributes["includeFilter"].Value == "1") ? true : false;
            // Read as a 64-bit value, matching the long that ToXMLElement writes for the mask.
            TableIDMask tableIDMask = (TableIDMask)Convert.ToInt64(xmlNode.Attributes["TableIDMask"].Value);
            // Passes -1 as the id and as the last argument, with an empty param1.
            SavedReportDynamicFilterItemVM savedReportDynamicFilterItemVM = new SavedReportDynamicFilterItemVM(new DynamicFilterItemVM(serviceToUse, id, sql, param1, operationId, includeId, include, parentId, tableIDMask, -1));


            return savedReportDynamicFilterItemVM;
        }
        public XmlElement ToXMLElement(XmlDocument documentContext = null)
        {

            // Without a context document the element belongs to a new XmlDocument, so a caller
            // must import it before appending it elsewhere.
            XmlDocument doc = documentContext ?? new XmlDocument();

            XmlElement elem = doc.CreateElement("FilterItem");
            elem.SetAttribute("operationID", OperationId.ToString());
            elem.SetAttribute("includeID", IncludeId.ToString());
            elem.SetAttribute("includeFilter", (IsInclude ? 1 : 0).ToString());
            elem.SetAttribute("orderNum", OrderNum.ToString());
            elem.SetAttribute("TableIDMask", ((long)(InvalidatingTables)).ToString());

            elem.InnerText = JsonConvert.SerializeObject(Json);

            if (IncludeId > 0)
            {
                //get person list
                List<int> personIds;
                // A negative ItemId takes persons from the item's Sql, sent as one pair with the
                // include flag as 1 or 0; otherwise they come from the stored list for that id.
                if (ItemId < 0)
                {
                    List<Tuple<string, int>> parameters = new List<Tuple<string, int>>();
                    parameters.Add(Tuple.Create<string, int>(this.Sql, this.IsInclude ? 1 : 0));
                    personIds = _dataService.GetPersonsFromFilterData(parameters);

                }
                else
                {
                    personIds = _dataService.GetPersonsFromFilterItemList(ItemId);
                }



                XmlElement innerListElem = doc.CreateElement("personList");
                elem.AppendChild(innerListElem);
                // Writes one entry per returned id, in the order the service gives, with no
                // removal of duplicates.
                personIds.ForEach(id =>
                {
                    XmlElement personItem = doc.CreateElement("personListEntry");
                    personItem.SetAttribute("ID", id.ToString());
                    innerListElem.AppendChild(personItem);
                });

            }

            return elem;
        }
    }
}

/*
 * Converts JSON of named metadata groups to and from MetadataObject values, writing each group for
 * the current user through WebUtilities.MetadataService. The JSON is two levels deep: each
 * top-level property names a group, and its value is an object of scalar properties that become
 * MetadataValue entries. Map(JObject) only builds a dictionary, while SetMetadata and SetMataData
 * parse the same way and then write each group. SetMataData also fills TopPersonalMaxFolderSize,
 * IsShare and IsOutgoing with defaults. SetUserMetaData writes the "EDoc2Extension" group and is
 * the only method that touches the static cache, and Map(MetadataObject, JObject) copies data back
 * into JSON.
 */
using MelvoZa.Common.Cache;
using MelvoZa.Dto.Org;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Common
{
    public class CustomizeHelper
    {
        /// <summary>
        /// A static field, so one cache instance is shared by every call in the process.
        /// </summary>
        private static EDoc2CacheManager UserInfoStrategyCache = new EDoc2CacheManager(new CacheConfig()
        {
            CacheName = "UserInfoStrategy",
            EnableCSC = true
        });
        /// <summary>
        /// Returns null, not an empty dictionary, for null input. If a group's value is not an
        /// object, or a property value is not a JValue, the casts below throw. Example:
        /// {"A":{"x":1}} gives map["A"] holding "x" with the value 1.
        /// </summary>
        public static Dictionary<string, MetadataObject> Map(JObject jObject)
        {
            if (jObject == null) return null;
            Dictionary<string, MetadataObject> map = new Dictionary<string, MetadataObject>();
            foreach (var item in (dynamic)jObject)
            {
                JProperty netions = (JProperty)item;
                MetadataObject metaDataObject = new MetadataObject();
                foreach (var metionItem in netions.Value)
                {
                    JProperty meta = (JProperty)metionItem;
                    JValue val = ((JValue)meta.Value);
                    dynamic obj = val.Value;
                    metaDataObject.Add(meta.Name, new MetadataValue(obj));
                }
                map.Add(netions.Name, metaDataObject);
            }
            return map;
        }

        /// <summary>
        /// Each group is written as soon as it is parsed, under its own name. If a later group
        /// fails a cast, the groups before it stay written.
        /// </summary>
        public static void SetMetadata(dynamic dObject, string objectId, MetadataType metaType)
        {
            foreach (var item in dObject)
            {
                JProperty netions = (JProperty)item;
                MetadataObject metaDataObject = new MetadataObject();
                foreach (var metaItem in netions.Value)
                {
                    JProperty meta = (JProperty)metaItem;
                    JValue val = ((JValue)meta.Value);
                    dynamic obj = val.Value;
                    metaDataObject.Add(meta.Name, new MetadataValue(obj));
                }
                WebUtilities.MetadataService.SetMetadata(WebUtilities.CurrentUserId, objectId, metaType, netions.Name, metaDataObject);
            }
        }

        /// <summary>
        /// When a property is absent from value, or value is null, the default is "" for
        /// TopPersonalMaxFolderSize and 1 for each flag.
        /// </summary>
        public static void SetMataData(dynamic dObject, string objectId, MetadataType metaType, dynamic value)
        {
            string TopPersonalMaxFolderSize = "";
            int IsShare = 1;
            int IsOutgoing = 1;
            if (value != null)
            {
                if (value.TopPersonalMaxFolderSize != null)
                {
                    TopPersonalMaxFolderSize = value.TopPersonalMaxFolderSize.Value;
                }

                if (value.IsOutgoing != null)
                {
                    IsOutgoing = (int)value.IsOutgoing.Value;
                }

                if (value.IsShare != null)
                {
                    IsShare = (int)value.IsShare.Value;
                }
            }

            foreach (var item in dObject)
            {
                JProperty netions = (JProperty)item;
                MetadataObject metaDataObject = new MetadataObject();
                foreach (var metaItem in netions.Value)
                {
                    JProperty meta = (JProperty)metaItem;
                    JValue val = ((JValue)meta.Value);
                    dynamic obj = val.Value;
                    // Each of the three recognised names writes all three keys: the incoming value
                    // for its own key, and the value from "value" (or the default) for the other
                    // two where the group gives none. Property names other than these three add
                    // nothing.
                    if (meta.Name == "TopPersonalMaxFolderSize")
                    {
                        // The indexer overwrites, so an explicit value beats a default that an
                        // earlier property in the same group already inserted through TryAdd.
                        // Example: a group {"IsOutgoing":0,"IsShare":0} with value null first sets
                        // IsShare to 1 as a default, and then sets it to 0 here. The result is "",
                        // 0 and 0.
                        metaDataObject[meta.Name] = new MetadataValue(obj);
                        metaDataObject.TryAdd("IsShare", new MetadataValue(IsShare));
                        metaDataObject.TryAdd("IsOutgoing", new MetadataValue(IsOutgoing));
                    }
                    else if (meta.Name == "IsShare")
                    {
                        metaDataObject.TryAdd("TopPersonalMaxFolderSize", new MetadataValue(TopPersonalMaxFolderSize));
                        metaDataObject[meta.Name] = new MetadataValue(obj);
                        metaDataObject.TryAdd("IsOutgoing", new MetadataValue(IsOutgoing));
                    }
                    else if (meta.Name == "IsOutgoing")
                    {
                        metaDataObject.TryAdd("TopPersonalMaxFolderSize", new MetadataValue(TopPersonalMaxFolderSize));
                        metaDataObject.TryAdd("IsShare", new MetadataValue(IsShare));
                        metaDataObject[meta.Name] = new MetadataValue(obj);
                    }
                }
                // A group that has none of the three names is still written, as an empty
                // MetadataObject.
                WebUtilities.MetadataService.SetMetadata(WebUtilities.CurrentUserId, objectId, metaType, netions.Name, metaDataObject);
            }
        }

        /// <summary>
        /// Only a type of "IsShare" or "IsOutgoing" fills the object, and any other type writes an
        /// empty "EDoc2Extension" group. The named key takes parameter, and the other flag comes
        /// from value or defaults to 1. Example: type "IsOutgoing", parameter 0 and value null give
        /// IsShare 1 and IsOutgoing 0.
        /// </summary>
        public static void SetUserMetaData(string objectId, MetadataType metadataType, dynamic value, string type, int parameter)
        {
            // The cached entry for objectId is dropped before the write, whatever type is.
            if (UserInfoStrategyCache.ContainsKey(objectId))
            {
                UserInfoStrategyCache.Remove(objectId);
            }
            MetadataObject metaDataObject = new MetadataObject();
            int IsOutgoing = 1;
            int IsShare = 1;
            if (value != null)
            {
                if (value.IsOutgoing != null)
                {
                    IsOutgoing = (int)value.IsOutgoing.Value;
                }

                if (value.IsShare != null)
                {
                    IsShare = (int)value.IsShare.Value;
                }
            }
            if (type == "IsShare")
            {
                metaDataObject.Add("IsShare", new MetadataValue(parameter));
                metaDataObject.Add("IsOutgoing", new MetadataValue(IsOutgoing));
            }
            if (type == "IsOutgoing")
            {
                metaDataObject.Add("IsShare", new MetadataValue(IsShare));
                metaDataObject.Add("IsOutgoing", new MetadataValue(parameter));
            }
            WebUtilities.MetadataService.SetMetadata(WebUtilities.CurrentUserId, objectId, metadataType, "EDoc2Extension", metaDataObject);
        }

        /// <summary>
        /// Fills the caller's jobject in place and keeps only nested MetadataObject entries, and
        /// within those only MetadataValue entries. Other entries are skipped. JObject.Add throws
        /// if jobject already has a property with the same key.
        /// </summary>
        public static void Map(MetadataObject mobject, JObject jobject)
        {
            foreach (var item in mobject)
            {
                if (item.Value is MetadataObject)
                {
                    JObject jobj = new JObject();
                    MetadataObject mob = (MetadataObject)item.Value;
                    foreach (var mitem in mob)
                    {
                        if (mitem.Value is MetadataValue)
                        {
                            MetadataValue val = (MetadataValue)mitem.Value;
                            dynamic value = val.Value;
                            jobj.Add(mitem.Key, value);
                        }
                    }
                    jobject.Add(item.Key, jobj);
                }
            }
        }
    }
}

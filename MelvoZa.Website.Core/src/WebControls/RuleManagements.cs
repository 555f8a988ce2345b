/*
 * Serves rule-management requests from a client page: each public handler reads fields from the
 * posted form, calls the rule-management service on the shared WebsiteUtility instance, and stores
 * the outcome under the "result" key of the dictionary it is given. The handlers cover rule
 * catalogs, rules, condition groups and conditions, the input class metadata, and marking a rule
 * as applied on a storage rule. Two condition readers enrich stored conditions with the
 * four-language remarks from the input class metadata and swap department, user group, position
 * and user ids for readable names. No state is kept between calls, so handlers can be called in
 * any order.
 */
using MelvoZa.FDFS;
using MelvoZa.Rule;
using MelvoZa.RuleEngine;
using MelvoZa.Rule.Parser.Expression;
using MelvoZa.Rule.Parser.Expression.Evaluator;
using MelvoZa.Rule.Parser.FuntionDescribe;
using MelvoZa.Website.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Every handler returns void and reports through result["result"], which holds an integer
    /// code, an entity, a list, an anonymous object or, in the two JSON handlers, exception text.
    /// Numeric form fields are read with int.Parse, so a missing or non-numeric field throws out of
    /// the handler. Only CreateRuleCondition and UpdateRuleCondition catch exceptions.
    /// </summary>
    public class RuleManagements : RichClientControl
    {
        /// <summary>
        /// The service's own return value is ignored. The handler reports 0 when the service hands
        /// back a catalog through the out parameter and 1 when it leaves it null.
        /// </summary>
        public void CreateRuleCatalog(Dictionary<string, object> result)
        {
            string catalogName = (string)Context.Request.Form["CatalogName"];
            EDoc2RuleCatalog ruleCatalog = null;
            // The catalog name is passed exactly as posted, so an absent field reaches the service
            // as null.
            WebsiteUtility.Instance.RuleManagement.CreateRuleCatalog(WebsiteUtility.CurrentUserToken, catalogName, out ruleCatalog);
            if (ruleCatalog != null)
            {
                result["result"] = 0;
            }
            else
            {
                result["result"] = 1;
            }
        }

        /// <summary>
        /// Builds a new catalog object holding only the posted id and name; any other catalog
        /// properties keep their defaults before the object is handed to the service.
        /// </summary>
        public void UpdateRuleCatalog(Dictionary<string, object> result)
        {
            // Throws if CatalogId is absent or not an integer; nothing here catches it.
            int catalogId = int.Parse((string)Context.Request.Form["CatalogId"]);
            string catalogName = (string)Context.Request.Form["CatalogName"];
            EDoc2RuleCatalog ruleCatalog = new EDoc2RuleCatalog();
            ruleCatalog.CatalogId = catalogId;
            ruleCatalog.CatalogName = catalogName;
            // The service's integer return code is passed straight to the client.
            int ret = WebsiteUtility.Instance.RuleManagement.UpdateRuleCatalog(WebsiteUtility.CurrentUserToken, ruleCatalog);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes one catalog by the posted id and returns the service's code unchanged.
        /// </summary>
        public void DeleteRuleCatalogByCatalogId(Dictionary<string, object> result)
        {
            int catalogId = int.Parse((string)Context.Request.Form["CatalogId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleCatalogByCatalogId(WebsiteUtility.CurrentUserToken, catalogId);
            result["result"] = ret;
        }

        /// <summary>
        /// Read-only listing: no user token is passed, and the list the service returns is placed
        /// in the result as it is.
        /// </summary>
        public void GetAllRuleCatalog(Dictionary<string, object> result)
        {
            IList<EDoc2RuleCatalog> catalogList = null;
            WebsiteUtility.Instance.RuleManagement.GetAllRuleCatalog(out catalogList);
            result["result"] = catalogList;
        }

        /// <summary>
        /// Read-only lookup by id with no user token; the catalog from the out parameter is
        /// returned as is, including null.
        /// </summary>
        public void GetRuleCatalogByCatalogId(Dictionary<string, object> result)
        {
            int catalogId = int.Parse((string)Context.Request.Form["catalogId"]);
            EDoc2RuleCatalog catalog;
            WebsiteUtility.Instance.RuleManagement.GetRuleCatalogByCatalogId(catalogId, out catalog);
            result["result"] = catalog;
        }
        /// <summary>
        /// Builds the whole rule from the posted fields. IsCustomRule 0 selects RuleEngine and 1
        /// selects CustomRule; any other number leaves RuleType at the default of EDoc2Rule.
        /// </summary>
        public void CreateRule(Dictionary<string, object> result)
        {
            int isCustomRule = int.Parse((string)Context.Request.Form["IsCustomRule"]);
            EDoc2Rule ruleInfo = new EDoc2Rule();
            // RuleId is required here too: int.Parse throws if the field is absent, even though
            // the service reports the id through its own out parameter.
            ruleInfo.RuleId = int.Parse((string)Context.Request.Form["RuleId"]);
            ruleInfo.CatalogId = int.Parse((string)Context.Request.Form["CatalogId"]);
            ruleInfo.RuleName = (string)Context.Request.Form["RuleName"];
            ruleInfo.RuleContent = (string)Context.Request.Form["RuleContent"];
            ruleInfo.RuleDescription = (string)Context.Request.Form["RuleDescription"];
            ruleInfo.RuleValue = (string)Context.Request.Form["RuleValue"];
            if (isCustomRule == 0)
            {
                ruleInfo.RuleType = EDoc2RuleType.RuleEngine;
            }
            else if (isCustomRule == 1)
            {
                ruleInfo.RuleType = EDoc2RuleType.CustomRule;
            }
            // The id from the service lands in this local and is dropped; the client only receives
            // the return code.
            int ruleId;
            int ret = WebsiteUtility.Instance.RuleManagement.CreateRule(WebsiteUtility.CurrentUserToken, ruleInfo, out ruleId);
            result["result"] = ret;
        }

        /// <summary>
        /// Same field mapping as CreateRule. Fields absent from the form arrive as null strings and
        /// are sent to the service that way, so the client must post every field, not only the
        /// changed ones.
        /// </summary>
        public void UpdateRule(Dictionary<string, object> result)
        {
            int isCustomRule = int.Parse((string)Context.Request.Form["IsCustomRule"]);
            EDoc2Rule ruleInfo = new EDoc2Rule();
            ruleInfo.RuleId = int.Parse((string)Context.Request.Form["RuleId"]);
            ruleInfo.CatalogId = int.Parse((string)Context.Request.Form["CatalogId"]);
            ruleInfo.RuleName = (string)Context.Request.Form["RuleName"];
            ruleInfo.RuleContent = (string)Context.Request.Form["RuleContent"];
            ruleInfo.RuleDescription = (string)Context.Request.Form["RuleDescription"];
            ruleInfo.RuleValue = (string)Context.Request.Form["RuleValue"];
            // IsCustomRule values other than 0 or 1 leave RuleType unset rather than being
            // rejected.
            if (isCustomRule == 0)
            {
                ruleInfo.RuleType = EDoc2RuleType.RuleEngine;
            }
            else if (isCustomRule == 1)
            {
                ruleInfo.RuleType = EDoc2RuleType.CustomRule;
            }
            int ret = WebsiteUtility.Instance.RuleManagement.UpdateRule(WebsiteUtility.CurrentUserToken, ruleInfo);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes one rule by the posted RuleId and returns the service's code.
        /// </summary>
        public void DeleteRule(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["RuleId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRule(WebsiteUtility.CurrentUserToken, ruleId);
            result["result"] = ret;
        }

        /// <summary>
        /// The catalog id is read from the "RuleCatalogId" field, not "CatalogId" as in the catalog
        /// handlers.
        /// </summary>
        public void GetRuleByRuleCatalogId(Dictionary<string, object> result)
        {
            int catalogId = int.Parse((string)Context.Request.Form["RuleCatalogId"]);
            IList<EDoc2Rule> ruleList = null;
            WebsiteUtility.Instance.RuleManagement.GetRuleByRuleCatalogId(catalogId, out ruleList);
            result["result"] = ruleList;
        }

        /// <summary>
        /// Read-only lookup; the rule, or null, is returned unchanged.
        /// </summary>
        public void GetRuleByRuleId(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["RuleId"]);
            EDoc2Rule rule = null;
            WebsiteUtility.Instance.RuleManagement.GetRuleByRuleId(ruleId, out rule);
            result["result"] = rule;
        }

        /// <summary>
        /// andIsOr 0 maps to And and 1 maps to Or; any other number leaves RuleConditionAndOr at
        /// its default. GroupId is parsed and must be present even for a new group.
        /// </summary>
        public void CreateRuleConditionGroup(Dictionary<string, object> result)
        {
            int andIsOrValue = int.Parse((string)Context.Request.Form["andIsOr"]);
            EDoc2RuleConditionGroup ruleConditionGroup = new EDoc2RuleConditionGroup();
            ruleConditionGroup.RuleId = int.Parse((string)Context.Request.Form["RuleId"]);
            ruleConditionGroup.GroupId = int.Parse((string)Context.Request.Form["GroupId"]);
            ruleConditionGroup.GroupName = (string)Context.Request.Form["GroupName"];
            if (andIsOrValue == 0)
            {
                ruleConditionGroup.RuleConditionAndOr = RuleConditionAndOr.And;
            }
            else if (andIsOrValue == 1)
            {
                ruleConditionGroup.RuleConditionAndOr = RuleConditionAndOr.Or;
            }
            // The new group id from the service is discarded; only the return code is reported.
            int groupId;
            int ret = WebsiteUtility.Instance.RuleManagement.CreateRuleConditionGroup(WebsiteUtility.CurrentUserToken, ruleConditionGroup, out groupId);
            result["result"] = ret;
        }

        /// <summary>
        /// Same mapping as CreateRuleConditionGroup, sent to the update call instead.
        /// </summary>
        public void UpdateRuleConditionGroup(Dictionary<string, object> result)
        {
            int andIsOrValue = int.Parse((string)Context.Request.Form["andIsOr"]);
            EDoc2RuleConditionGroup ruleConditionGroup = new EDoc2RuleConditionGroup();
            ruleConditionGroup.RuleId = int.Parse((string)Context.Request.Form["RuleId"]);
            ruleConditionGroup.GroupId = int.Parse((string)Context.Request.Form["GroupId"]);
            ruleConditionGroup.GroupName = (string)Context.Request.Form["GroupName"];
            if (andIsOrValue == 0)
            {
                ruleConditionGroup.RuleConditionAndOr = RuleConditionAndOr.And;
            }
            else if (andIsOrValue == 1)
            {
                ruleConditionGroup.RuleConditionAndOr = RuleConditionAndOr.Or;
            }
            int ret = WebsiteUtility.Instance.RuleManagement.UpdateRuleConditionGroup(WebsiteUtility.CurrentUserToken, ruleConditionGroup);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes a single condition group by the posted groupId.
        /// </summary>
        public void DeleteRuleConditionGroupById(Dictionary<string, object> result)
        {
            int groupId = int.Parse((string)Context.Request.Form["groupId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleConditionGroupById(WebsiteUtility.CurrentUserToken, groupId);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes condition groups through the ruleId they belong to, using the same token-based
        /// service call pattern.
        /// </summary>
        public void DeleteRuleConditionGroupByRuleId(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["ruleId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleConditionGroupByRuleId(WebsiteUtility.CurrentUserToken, ruleId);
            result["result"] = ret;
        }

        /// <summary>
        /// Read-only lookup; the group from the out parameter is returned as is.
        /// </summary>
        public void GetRuleConditionGroupById(Dictionary<string, object> result)
        {
            EDoc2RuleConditionGroup group;
            int groupId = int.Parse((string)Context.Request.Form["groupId"]);
            WebsiteUtility.Instance.RuleManagement.GetRuleConditionGroupById(groupId, out group);
            result["result"] = group;
        }

        /// <summary>
        /// Returns every group of the posted ruleId exactly as the service lists them.
        /// </summary>
        public void GetRuleConditionGroupByRuleId(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["ruleId"]);
            IList<EDoc2RuleConditionGroup> groupList;
            WebsiteUtility.Instance.RuleManagement.GetRuleConditionGroupByRuleId(ruleId, out groupList);
            result["result"] = groupList;
        }
        /// <summary>
        /// Unlike the other writers, the condition arrives as one JSON document in the "ruleData"
        /// field, with "" as the fallback when the field is absent. Any exception from
        /// deserializing or from the service is caught, and result then holds the exception text, a
        /// string rather than an int, so the caller has to check the type.
        /// </summary>
        public void CreateRuleCondition(Dictionary<string, object> result)
        {
            try
            {
                EDoc2RuleCondition condition = SerializeHelper.JSONDeserialize<EDoc2RuleCondition>(PageHelper.GetFormValue("ruleData", ""));//获取规则判条件实体
                // The new condition id is discarded; the client only sees the return code.
                int conditionId;
                int ret = WebsiteUtility.Instance.RuleManagement.CreateRuleCondition(WebsiteUtility.CurrentUserToken, condition, out conditionId);
                result["result"] = ret;
            }
            catch (Exception ex)
            {
                result["result"] = ex.ToString();
            }
        }

        /// <summary>
        /// Same JSON input and error handling as CreateRuleCondition: on failure result carries the
        /// exception text instead of a code.
        /// </summary>
        public void UpdateRuleCondition(Dictionary<string, object> result)
        {
            try
            {
                EDoc2RuleCondition condition = SerializeHelper.JSONDeserialize<EDoc2RuleCondition>(PageHelper.GetFormValue("ruleData", ""));//获取规则判条件实体
                int ret = WebsiteUtility.Instance.RuleManagement.UpdateRuleCondition(WebsiteUtility.CurrentUserToken, condition);
                result["result"] = ret;
            }
            catch (Exception ex)
            {
                result["result"] = ex.ToString();
            }
        }

        /// <summary>
        /// Deletes one condition by the posted conditionId.
        /// </summary>
        public void DeleteRuleConditionById(Dictionary<string, object> result)
        {
            int conditionId = int.Parse((string)Context.Request.Form["conditionId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleConditionById(WebsiteUtility.CurrentUserToken, conditionId);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes the conditions of one group, identified by the posted groupId.
        /// </summary>
        public void DeleteRuleConditionByGroupId(Dictionary<string, object> result)
        {
            int groupId = int.Parse((string)Context.Request.Form["groupId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleConditionByGroupId(WebsiteUtility.CurrentUserToken, groupId);
            result["result"] = ret;
        }

        /// <summary>
        /// Deletes conditions by the rule they belong to.
        /// </summary>
        public void DeleteRuleConditionByRuleId(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["ruleId"]);
            int ret = WebsiteUtility.Instance.RuleManagement.DeleteRuleConditionByRuleId(WebsiteUtility.CurrentUserToken, ruleId);
            result["result"] = ret;
        }

        /// <summary>
        /// Loads one condition and, if it exists, returns a flat object for display. The input
        /// class whose Define equals InputObject supplies the cn/jp/en/tw class remarks. For a
        /// Method member, the method whose Define equals CompareAttr supplies the member remarks
        /// and the parameter entries; otherwise the matching property supplies them. Remarks stay
        /// empty strings when nothing matches.
        /// </summary>
        public void GetRuleConditionById(Dictionary<string, object> result)
        {
            int conditionId = int.Parse((string)Context.Request.Form["conditionId"]);
            EDoc2RuleCondition condition;
            WebsiteUtility.Instance.RuleManagement.GetRuleConditionById(conditionId, out condition);
            if (condition != null)
            {
                string inputObject = condition.InputObject;
                string compareAttr = condition.CompareAttr;
                string cninputClassRemark = string.Empty, jpinputClassRemark = string.Empty, eninputClassRemark = string.Empty, twinputClassRemark = string.Empty;
                string cninputMethodPropertyRemark = string.Empty, jpinputMethodPropertyRemark = string.Empty, eninputMethodPropertyRemark = string.Empty
                    , twinputMethodPropertyRemark = string.Empty;
                // The full metadata is fetched on every call and searched linearly below.
                List<InputClassInfo> inputClassMetatata;
                WebsiteUtility.Instance.RuleManagement.GetInputClassInfos(out inputClassMetatata);
                List<dynamic> methodParameteres = new List<dynamic>();
                foreach (InputClassInfo inputClassInfo in inputClassMetatata)
                {
                    // Only the first class with a matching Define is used, because of the break at
                    // the end of this block.
                    if (inputClassInfo.Define == condition.InputObject)
                    {
                        cninputClassRemark = inputClassInfo.CnRemark;
                        jpinputClassRemark = inputClassInfo.JpRemark;
                        eninputClassRemark = inputClassInfo.EnRemark;
                        twinputClassRemark = inputClassInfo.TwRemark;
                        // Any MemberType other than Method is looked up among the properties.
                        if (condition.MemberType == InputMemberType.Method)
                        {
                            foreach (InputMethod inputMethod in inputClassInfo.MethodList)
                            {
                                if (inputMethod.Define == compareAttr)
                                {
                                    cninputMethodPropertyRemark = inputMethod.CnRemark;
                                    jpinputMethodPropertyRemark = inputMethod.JpRemark;
                                    eninputMethodPropertyRemark = inputMethod.EnRemark;
                                    twinputMethodPropertyRemark = inputMethod.TwRemark;
                                    // MethodParameters is read without a null check, so a method
                                    // condition must carry a list, even an empty one.
                                    if (condition.MethodParameters.Count > 0)
                                    {
                                        foreach (EDoc2RuleParameterInfo parameterInfo in condition.MethodParameters)
                                        {
                                            // Each stored parameter is paired with every declared
                                            // parameter of the same Define, so output order
                                            // follows the condition's own parameter list. Example:
                                            // a stored deptId "12" gives one entry with
                                            // parameterValue "12" and parameterValueRemark set to
                                            // the department name, or "12" if no department is
                                            // found.
                                            foreach (InputMethodParameter methodParameter in inputMethod.Parameters)
                                            {
                                                if (methodParameter.Define == parameterInfo.ParameterName)
                                                {
                                                    // The raw value is the default remark; only the four
                                                    // names in the switch below replace it.
                                                    string parameterValueRemark = parameterInfo.Value;
                                                    switch (parameterInfo.ParameterName)
                                                    {
                                                        // int.Parse throws on a non-numeric department id,
                                                        // and nothing in this method catches it, so the
                                                        // whole request fails.
                                                        case "deptId":
                                                            MelvoZa.Dto.Org.DepartmentInfo department;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(int.Parse(parameterInfo.Value), out department);
                                                            parameterValueRemark = department != null ? department.Name : parameterInfo.Value;
                                                            break;
                                                        // Unlike the department and position lookups, the
                                                        // user group lookup passes the current user token.
                                                        case "userGroupId":
                                                            MelvoZa.Dto.Org.GroupInfo group;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupById(WebsiteUtility.CurrentUserToken, int.Parse(parameterInfo.Value), out group);
                                                            parameterValueRemark = group != null ? group.Name : parameterInfo.Value;
                                                            break;
                                                        case "positionId":
                                                            MelvoZa.Dto.Org.PositionInfo position;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(int.Parse(parameterInfo.Value), out position);
                                                            parameterValueRemark = position != null ? position.Name : parameterInfo.Value;
                                                            break;
                                                        // This case parses the condition's CompareValue, not
                                                        // the parameter's own value. If CompareValue is an
                                                        // integer, the remark becomes that user's Account,
                                                        // or "" when no user is found. Otherwise it stays
                                                        // the raw parameter value. Example: CompareValue
                                                        // "abc" keeps parameterInfo.Value.
                                                        case "UserIdentityID":
                                                            string nValue = parameterInfo.Value;
                                                            int integerReference;
                                                            if (int.TryParse(condition.CompareValue, out integerReference))
                                                            {
                                                                MelvoZa.Dto.Org.BasicInfo userBasic = OrgServiceFactory.UserService.GetBasicInfo(integerReference);
                                                                if (userBasic != null)
                                                                {
                                                                    nValue = userBasic.Account;
                                                                }
                                                                else
                                                                {
                                                                    nValue = "";
                                                                }
                                                            }
                                                            parameterValueRemark = nValue;
                                                            break;
                                                    }

                                                    // The anonymous property names become the JSON keys
                                                    // the client reads, so renaming them changes the
                                                    // response format.
                                                    methodParameteres.Add(new
                                                    {
                                                        parameterName = parameterInfo.ParameterName,
                                                        parameterValue = parameterInfo.Value,
                                                        parameterValueRemark = parameterValueRemark,
                                                        cninputParameterRemark = methodParameter.CnRemark,
                                                        jpinputParameterRemark = methodParameter.JpRemark,
                                                        eninputParameterRemark = methodParameter.EnRemark,
                                                        twinputParameterRemark = methodParameter.TwRemark,
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    // Stops at the first method whose Define matches CompareAttr.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Property conditions only get member remarks; methodParameteres stays
                            // an empty list.
                            foreach (InputProperty inputPorperty in inputClassInfo.PropertyList)
                            {
                                if (inputPorperty.Define == compareAttr)
                                {
                                    cninputMethodPropertyRemark = inputPorperty.CnRemark;
                                    jpinputMethodPropertyRemark = inputPorperty.JpRemark;
                                    eninputMethodPropertyRemark = inputPorperty.EnRemark;
                                    twinputMethodPropertyRemark = inputPorperty.TwRemark;
                                    break;
                                }
                            }
                        }
                        // Leaves the class loop after the first matching class, whether or not a
                        // member matched.
                        break;
                    }
                }
                // Only UserIdentityID conditions get an extra CompareValueRemark key. Example:
                // CompareValue "42" gives that user's Account, or "" if no user has that id; a
                // non-numeric value such as "x" also gives "".
                if (condition.CompareAttr == "UserIdentityID")
                {
                    string nValue = "";
                    int integerReference;
                    if (int.TryParse(condition.CompareValue, out integerReference))
                    {
                        MelvoZa.Dto.Org.BasicInfo userBasic = OrgServiceFactory.UserService.GetBasicInfo(integerReference);
                        if (userBasic != null)
                        {
                            nValue = userBasic.Account;
                        }
                        else
                        {
                            nValue = "";
                        }
                    }
                    // Same shape as the object in the else branch plus CompareValueRemark; the two
                    // must be kept in step.
                    var obj = new
                    {
                        InputObject = condition.InputObject,
                        CompareAttr = condition.CompareAttr,
                        CompareValue = condition.CompareValue,
                        CompareValueRemark = nValue,
                        ConditionId = condition.ConditionId,
                        GroupId = condition.GroupId,
                        MemberType = condition.MemberType,
                        RuleCondintionComparator = condition.RuleCondintionComparator,
                        RuleConditionAndOr = condition.RuleConditionAndOr,
                        RuleId = condition.RuleId,
                        cninputClassRemark = cninputClassRemark,
                        jpinputClassRemark = jpinputClassRemark,
                        eninputClassRemark = eninputClassRemark,
                        twinputClassRemark = twinputClassRemark,
                        cninputMethodPropertyRemark = cninputMethodPropertyRemark,
                        jpinputMethodPropertyRemark = jpinputMethodPropertyRemark,
                        eninputMethodPropertyRemark = eninputMethodPropertyRemark,
                        twinputMethodPropertyRemark = twinputMethodPropertyRemark,
                        methodParameteres = methodParameteres,
                    };
                    result["result"] = obj;
                }
                else
                {
                    // The other branch returns this same object without CompareValueRemark.
                    var obj = new
                    {
                        InputObject = condition.InputObject,
                        CompareAttr = condition.CompareAttr,
                        CompareValue = condition.CompareValue,
                        ConditionId = condition.ConditionId,
                        GroupId = condition.GroupId,
                        MemberType = condition.MemberType,
                        RuleCondintionComparator = condition.RuleCondintionComparator,
                        RuleConditionAndOr = condition.RuleConditionAndOr,
                        RuleId = condition.RuleId,
                        cninputClassRemark = cninputClassRemark,
                        jpinputClassRemark = jpinputClassRemark,
                        eninputClassRemark = eninputClassRemark,
                        twinputClassRemark = twinputClassRemark,
                        cninputMethodPropertyRemark = cninputMethodPropertyRemark,
                        jpinputMethodPropertyRemark = jpinputMethodPropertyRemark,
                        eninputMethodPropertyRemark = eninputMethodPropertyRemark,
                        twinputMethodPropertyRemark = twinputMethodPropertyRemark,
                        methodParameteres = methodParameteres,
                    };
                    result["result"] = obj;
                }
            }
            else
            {
                // A missing condition is returned as null, not as an empty object.
                result["result"] = condition;
            }
        }
        /// <summary>
        /// Applies the enrichment from GetRuleConditionById to every condition of one group and
        /// returns the objects in the service's order.
        /// </summary>
        public void GetRuleConditionByGroupId(Dictionary<string, object> result)
        {
            int groupId = int.Parse((string)Context.Request.Form["groupId"]);
            IList<EDoc2RuleCondition> conditionList;
            WebsiteUtility.Instance.RuleManagement.GetRuleConditionByGroupId(groupId, out conditionList);
            // The metadata is loaded once, before the empty check, and reused for every condition
            // in the loop.
            List<InputClassInfo> inputClassMetatata;
            WebsiteUtility.Instance.RuleManagement.GetInputClassInfos(out inputClassMetatata);
            // A null or empty list is returned as it is, so the client gets null or [] rather than
            // enriched objects.
            if (conditionList == null || conditionList.Count == 0)
            {
                result["result"] = conditionList;
                return;
            }
            List<dynamic> list = new List<dynamic>();
            foreach (var condition in conditionList)
            {
                string inputObject = condition.InputObject;
                string compareAttr = condition.CompareAttr;
                string cninputClassRemark = string.Empty, jpinputClassRemark = string.Empty, eninputClassRemark = string.Empty, twinputClassRemark = string.Empty;
                string cninputMethodPropertyRemark = string.Empty, jpinputMethodPropertyRemark = string.Empty, eninputMethodPropertyRemark = string.Empty
                    , twinputMethodPropertyRemark = string.Empty;
                List<dynamic> methodParameteres = new List<dynamic>();
                // The lookup below repeats GetRuleConditionById step by step; a change to the
                // matching or to the object shape must be made in both to keep their responses
                // alike.
                foreach (InputClassInfo inputClassInfo in inputClassMetatata)
                {
                    if (inputClassInfo.Define == condition.InputObject)
                    {
                        cninputClassRemark = inputClassInfo.CnRemark;
                        jpinputClassRemark = inputClassInfo.JpRemark;
                        eninputClassRemark = inputClassInfo.EnRemark;
                        twinputClassRemark = inputClassInfo.TwRemark;
                        if (condition.MemberType == InputMemberType.Method)
                        {
                            foreach (InputMethod inputMethod in inputClassInfo.MethodList)
                            {
                                if (inputMethod.Define == compareAttr)
                                {
                                    cninputMethodPropertyRemark = inputMethod.CnRemark;
                                    jpinputMethodPropertyRemark = inputMethod.JpRemark;
                                    eninputMethodPropertyRemark = inputMethod.EnRemark;
                                    twinputMethodPropertyRemark = inputMethod.TwRemark;
                                    // MethodParameters must be non-null for method conditions here
                                    // as well.
                                    if (condition.MethodParameters.Count > 0)
                                    {
                                        foreach (EDoc2RuleParameterInfo parameterInfo in condition.MethodParameters)
                                        {
                                            foreach (InputMethodParameter methodParameter in inputMethod.Parameters)
                                            {
                                                if (methodParameter.Define == parameterInfo.ParameterName)
                                                {
                                                    string parameterValueRemark = parameterInfo.Value;
                                                    switch (parameterInfo.ParameterName)
                                                    {
                                                        // A non-numeric id in any one condition makes
                                                        // int.Parse throw and fails the whole list, since
                                                        // nothing here catches it.
                                                        case "deptId":
                                                            MelvoZa.Dto.Org.DepartmentInfo department;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(int.Parse(parameterInfo.Value), out department);
                                                            parameterValueRemark = department != null ? department.Name : parameterInfo.Value;
                                                            break;
                                                        case "userGroupId":
                                                            MelvoZa.Dto.Org.GroupInfo group;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupById(WebsiteUtility.CurrentUserToken, int.Parse(parameterInfo.Value), out group);
                                                            parameterValueRemark = group != null ? group.Name : parameterInfo.Value;
                                                            break;
                                                        case "positionId":
                                                            MelvoZa.Dto.Org.PositionInfo position;
                                                            WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(int.Parse(parameterInfo.Value), out position);
                                                            parameterValueRemark = position != null ? position.Name : parameterInfo.Value;
                                                            break;
                                                        // As in GetRuleConditionById, the user lookup reads
                                                        // the condition's CompareValue rather than this
                                                        // parameter's value.
                                                        case "UserIdentityID":
                                                            string nValue = parameterInfo.Value;
                                                            int integerReference;
                                                            if (int.TryParse(condition.CompareValue, out integerReference))
                                                            {
                                                                MelvoZa.Dto.Org.BasicInfo userBasic = OrgServiceFactory.UserService.GetBasicInfo(integerReference);
                                                                if (userBasic != null)
                                                                {
                                                                    nValue = userBasic.Account;
                                                                }
                                                                else
                                                                {
                                                                    nValue = "";
                                                                }
                                                            }
                                                            parameterValueRemark = nValue;
                                                            break;
                                                    }

                                                    methodParameteres.Add(new
                                                    {
                                                        parameterName = parameterInfo.ParameterName,
                                                        parameterValue = parameterInfo.Value,
                                                        parameterValueRemark = parameterValueRemark,
                                                        cninputParameterRemark = methodParameter.CnRemark,
                                                        jpinputParameterRemark = methodParameter.JpRemark,
                                                        eninputParameterRemark = methodParameter.EnRemark,
                                                        twinputParameterRemark = methodParameter.TwRemark,
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    // Only the first method with a matching Define is used.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (InputProperty inputPorperty in inputClassInfo.PropertyList)
                            {
                                if (inputPorperty.Define == compareAttr)
                                {
                                    cninputMethodPropertyRemark = inputPorperty.CnRemark;
                                    jpinputMethodPropertyRemark = inputPorperty.JpRemark;
                                    eninputMethodPropertyRemark = inputPorperty.EnRemark;
                                    twinputMethodPropertyRemark = inputPorperty.TwRemark;
                                    break;
                                }
                            }
                        }
                        // The first matching class ends the search for this condition.
                        break;
                    }
                }
                // Only conditions on UserIdentityID carry CompareValueRemark, so list items can
                // have two different shapes.
                if (condition.CompareAttr == "UserIdentityID")
                {
                    string nValue = "";
                    int integerReference;
                    if (int.TryParse(condition.CompareValue, out integerReference))
                    {
                        MelvoZa.Dto.Org.BasicInfo userBasic = OrgServiceFactory.UserService.GetBasicInfo(integerReference);
                        if (userBasic != null)
                        {
                            nValue = userBasic.Account;
                        }
                        else
                        {
                            nValue = "";
                        }
                    }
                    var obj = new
                    {
                        InputObject = condition.InputObject,
                        CompareAttr = condition.CompareAttr,
                        CompareValue = condition.CompareValue,
                        CompareValueRemark = nValue,
                        ConditionId = condition.ConditionId,
                        GroupId = condition.GroupId,
                        MemberType = condition.MemberType,
                        RuleCondintionComparator = condition.RuleCondintionComparator,
                        RuleConditionAndOr = condition.RuleConditionAndOr,
                        RuleId = condition.RuleId,
                        cninputClassRemark = cninputClassRemark,
                        jpinputClassRemark = jpinputClassRemark,
                        eninputClassRemark = eninputClassRemark,
                        twinputClassRemark = twinputClassRemark,
                        cninputMethodPropertyRemark = cninputMethodPropertyRemark,
                        jpinputMethodPropertyRemark = jpinputMethodPropertyRemark,
                        eninputMethodPropertyRemark = eninputMethodPropertyRemark,
                        twinputMethodPropertyRemark = twinputMethodPropertyRemark,
                        methodParameteres = methodParameteres,
                    };
                    list.Add(obj);
                }
                else
                {
                    var obj = new
                    {
                        InputObject = condition.InputObject,
                        CompareAttr = condition.CompareAttr,
                        CompareValue = condition.CompareValue,
                        ConditionId = condition.ConditionId,
                        GroupId = condition.GroupId,
                        MemberType = condition.MemberType,
                        RuleCondintionComparator = condition.RuleCondintionComparator,
                        RuleConditionAndOr = condition.RuleConditionAndOr,
                        RuleId = condition.RuleId,
                        cninputClassRemark = cninputClassRemark,
                        jpinputClassRemark = jpinputClassRemark,
                        eninputClassRemark = eninputClassRemark,
                        twinputClassRemark = twinputClassRemark,
                        cninputMethodPropertyRemark = cninputMethodPropertyRemark,
                        jpinputMethodPropertyRemark = jpinputMethodPropertyRemark,
                        eninputMethodPropertyRemark = eninputMethodPropertyRemark,
                        twinputMethodPropertyRemark = twinputMethodPropertyRemark,
                        methodParameteres = methodParameteres,
                    };
                    list.Add(obj);
                }
            }
            // One entry for each condition, in the order returned by the service.
            result["result"] = list;
        }

        /// <summary>
        /// Unlike the group reader, this returns the stored conditions with no remarks or name
        /// lookups.
        /// </summary>
        public void GetRuleConditionByRuleId(Dictionary<string, object> result)
        {
            int ruleId = int.Parse((string)Context.Request.Form["ruleId"]);
            IList<EDoc2RuleCondition> conditionList;
            WebsiteUtility.Instance.RuleManagement.GetRuleConditionByRuleId(ruleId, out conditionList);

            result["result"] = conditionList;
        }

        /// <summary>
        /// Returns the same metadata the condition readers use to look up remarks, unchanged.
        /// </summary>
        public void GetInputClassInfos(Dictionary<string, object> result)
        {
            List<InputClassInfo> inputClassInfos = null;
            WebsiteUtility.Instance.RuleManagement.GetInputClassInfos(out inputClassInfos);
            result["result"] = inputClassInfos;
        }

        /// <summary>
        /// The storage rule type is checked before the rule id, so with both fields missing the
        /// client gets 4106, not 4207. Neither failure touches any storage rule.
        /// </summary>
        public void ApplyRule(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;

            // GetFormValue falls back to 0 for ruleId and -1 for storageRuleType, and those
            // fallbacks are the values tested below.
            int ruleId = PageHelper.GetFormValue<int>("ruleId", 0);
            int type = PageHelper.GetFormValue<int>("storageRuleType", -1);
            if (type == -1)
            {
                result["result"] = 4106;
                return;
            }
            if (ruleId == 0)
            {
                result["result"] = 4207;
                return;
            }
            // The int is narrowed to ushort before the enum cast. Example: 3 gives the enum member
            // with value 3; in an unchecked context -2 wraps to 65534.
            StorageRuleType storageRuleType = (StorageRuleType)(ushort)type;
            IList<EDoc2StorageRule> storageRules;
            WebsiteUtility.Instance.FDFSManagement.GetStorageRuleByStorageRuleType(storageRuleType, out storageRules);
            // Only a storage rule of the requested type bound to this exact ruleId is considered.
            EDoc2StorageRule storageRule = storageRules.FirstOrDefault(s => s.RuleId == ruleId);
            // IsApply only ever changes from false to true here; a rule that is already applied,
            // or a missing match, means no update call.
            if (storageRule != null && !storageRule.IsApply)
            {
                storageRule.IsApply = true;
                WebsiteUtility.Instance.FDFSManagement.UpdateStorageRule(token, storageRule);
            }
            // Called for the rule id whenever both checks pass, whether or not a storage rule was
            // found or updated.
            RuleEngineApi.GetRuleApi(WebsiteUtility.Instance).RemoveRuleContent(ruleId);
            // Reports 0 even when no matching storage rule existed.
            result["result"] = 0;
        }
    }
}

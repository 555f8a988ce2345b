/*
 * Turns one OpenAPI schema into display rows for HTML API documentation, each row holding a type
 * cell and a description cell. A schema with no reference gives a single row keyed by its type. A
 * referenced schema is looked up by name among the given definitions, and each of its properties
 * becomes a row whose type cell is either a plain type or an HTML link to another definition's
 * anchor. The result is null when the referenced name matches no definition.
 */
using System;
using System.Collections.Generic;
using MelvoZa.AppService;
using MelvoZa.AppService.Attr;
using MelvoZa.DynamicService.Swagger;
using MelvoZa.DynamicService.Swagger.Model;
using MelvoZa.ServiceProxy.Files;
using MelvoZa.Website;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.OpenApi.Models;
using System.Web;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MelvoZa.WebApiServer.Controllers
{
    public class SwaggersCommon
    {

        /// <summary>
        /// value is the schema to render; attr maps definition names to their schemas and is
        /// searched by the name taken from value's reference.
        /// </summary>
        public static Dictionary<string, List<string>> GetDefinitionsVal(
            OpenApiSchema value,
         IDictionary<string, OpenApiSchema> attr)
        {
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
            // An empty reference means an inline schema, which is rendered directly instead of
            // being looked up.
            string FName = value.Reference?.ReferenceV3 ?? "";
            if (string.IsNullOrEmpty(FName))
            {
                List<string> ddicv = new List<string>();
                ddicv.Add(value.Type);
                ddicv.Add(value.Description + "<br/>");
                // An inline "string" schema with description "d" gives {"string": ["string",
                // "d<br/>"]}; a null description leaves just "<br/>".
                dic[value.Type] = ddicv;

                return dic;
            }
            foreach (var item in attr)
            {
                string refname = "";
                if (FName != "")
                {
                    // Splitting "#/components/schemas/Order" on "/" gives ["#", "components",
                    // "schemas", "Order"], so index 3 is the definition name.
                    refname = (FName.Split("/"))[3];
                }
                if (refname == item.Key)
                {
                    if (item.Value.Properties != null)
                    {
                        foreach (var k in item.Value.Properties)
                        {
                            List<string> ddicv = new List<string>();
                            // An array of a referenced type shows as a link reading List<Name>.
                            // Otherwise the type cell repeats "array" and the description ends
                            // with "List&lt;array&gt;".
                            if (k.Value.Type == "array")
                            {
                                if (!string.IsNullOrEmpty(k.Value?.Items?.Reference?.ReferenceV3))
                                {
                                    var refs = k.Value.Items.Reference.Id;
                                    // The &lt; and &gt; entities make List<Name> show as text
                                    // instead of being read as an HTML tag.
                                    ddicv.Add("<a href=\"#" + refs + "\"" + ">List&lt;" + refs + "&gt;</a><br/>");
                                    ddicv.Add(k.Value.Description ?? "");
                                }
                                else
                                {
                                    ddicv.Add(k.Value.Type);
                                    ddicv.Add(k.Value.Description + "  List&lt;" + k.Value.Type + "&gt;<br/>");

                                }

                            }
                            else if (!string.IsNullOrEmpty(k.Value?.Reference?.ReferenceV3))
                            {
                                // A property that references another schema links to that schema's
                                // anchor; its description falls back to an empty string.
                                var refs = k.Value.Reference.Id;
                                ddicv.Add("<a href=\"#" + refs + "\"" + ">" + refs + "</a><br/>");
                                ddicv.Add(k.Value.Description ?? "");

                            }
                            else
                            {
                                ddicv.Add(k.Value.Type);
                                ddicv.Add(k.Value.Description + "<br/>");

                            }
                            dic[k.Key] = ddicv;

                        }

                    }
                    // Returns at the first matching definition; a match with no properties gives
                    // an empty map.
                    return dic;
                }
            }
            // Null, not an empty map, so callers must check before using the result.
            return null;
        }



    }
}

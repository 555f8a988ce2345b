using System;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// One member of an enum as a choice: its number and its name.
    /// </summary>
    public class EnumModel
    {
        public int value { get; set; }

        public string label { get; set; }

        public static List<EnumModel> CreateEnumModels(Type enumType)
        {
            var models = new List<EnumModel>();
            foreach (object member in Enum.GetValues(enumType))
            {
                models.Add(new EnumModel { value = Convert.ToInt32(member), label = Enum.GetName(enumType, member) });
            }
            return models;
        }
    }
}

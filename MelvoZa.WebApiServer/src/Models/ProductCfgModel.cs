/*
 * Product configuration sent to and from the client as flat strings. Each text comes in four
 * language variants, with the suffixes en, ja, zh_cn and zh_tw. The company, map and personal
 * document function lists, the product name and the product short name each also have a matching
 * _undo property per language. The team document function list has only its four language variants
 * and no _undo properties.
 */
namespace MelvoZa.WebApiServer.Models
{
    public class ProductCfgModel
    {
        //功能列表
        public string docFuncCompany_en { get; set; }

        public string docFuncCompany_en_undo { get; set; }

        public string docFuncCompany_ja { get; set; }

        public string docFuncCompany_ja_undo { get; set; }

        public string docFuncCompany_zh_cn { get; set; }

        public string docFuncCompany_zh_cn_undo { get; set; }

        public string docFuncCompany_zh_tw { get; set; }

        public string docFuncCompany_zh_tw_undo { get; set; }

        public string docFuncMap_en { get; set; }

        public string docFuncMap_en_undo { get; set; }

        public string docFuncMap_ja { get; set; }

        public string docFuncMap_ja_undo { get; set; }

        public string docFuncMap_zh_cn { get; set; }

        public string docFuncMap_zh_cn_undo { get; set; }

        public string docFuncMap_zh_tw { get; set; }

        public string docFuncMap_zh_tw_undo { get; set; }

        public string docFuncPersonal_en { get; set; }

        public string docFuncPersonal_en_undo { get; set; }

        public string docFuncPersonal_ja { get; set; }

        public string docFuncPersonal_ja_undo { get; set; }

        public string docFuncPersonal_zh_cn { get; set; }

        public string docFuncPersonal_zh_cn_undo { get; set; }

        public string docFuncPersonal_zh_tw { get; set; }

        public string docFuncPersonal_zh_tw_undo { get; set; }

        public string docFuncTeam_en { get; set; }

        public string docFuncTeam_ja { get; set; }

        public string docFuncTeam_zh_cn { get; set; }

        public string docFuncTeam_zh_tw { get; set; }


        /// <summary>
        /// A single text with no language variants.
        /// </summary>
        public string productCompanyMes { get; set; }

        //产品名称
        public string productName_en { get; set; }

        public string productName_en_undo { get; set; }

        public string productName_ja { get; set; }

        public string productName_ja_undo { get; set; }

        public string productName_zh_cn { get; set; }

        public string productName_zh_cn_undo { get; set; }

        public string productName_zh_tw { get; set; }

        public string productName_zh_tw_undo { get; set; }

        //产品简称
        public string productShortName_en { get; set; }

        public string productShortName_en_undo { get; set; }

        public string productShortName_ja { get; set; }

        public string productShortName_ja_undo { get; set; }

        public string productShortName_zh_cn { get; set; }

        public string productShortName_zh_cn_undo { get; set; }

        public string productShortName_zh_tw { get; set; }

        public string productShortName_zh_tw_undo { get; set; }

        //企业官网
        public string CompanyWebsite { get; set; }

    }
}

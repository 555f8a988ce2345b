/*
 * Converts Chinese text to pinyin spellings or to their uppercase initials, using static helpers
 * that share a lookup table and two regexes built once by the static constructor and only read
 * afterwards. ChineseToSpell walks the input character by character: a character in the
 * regexChinese range is encoded with Encoding.Default, its first two bytes are folded into a
 * negative integer, and GetSpellListValue finds the syllable whose range holds that integer. ASCII
 * letters pass through, and other characters are copied, optionally after a 井 prefix.
 * ChineseToShortSpell runs ChineseToSpell on each character alone and keeps the first letter of
 * each result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// All members are static, so no instance is needed, and the static constructor runs before the
    /// first use of any of them, so the table and regexes always exist when a public method runs.
    /// </summary>
    public class SpellHelper
    {
        /// <summary>
        /// 验证是否是中文的正则
        /// </summary>
        private static System.Text.RegularExpressions.Regex regexChinese;
        /// <summary>
        /// 验证是否是英文的正则
        /// </summary>
        private static System.Text.RegularExpressions.Regex regexEnglish;

        /// <summary>
        /// 汉字Unicode对应的汉字拼音
        /// </summary>
        private static Dictionary<int, string> dtnSpellList = null;

        #region "构造函数"
        /// <summary>
        /// 构造函数
        /// </summary>
        static SpellHelper()
        {
            //验证是否是中文的正则
            regexChinese = new System.Text.RegularExpressions.Regex("^[一-龥]$");
            //验证是否是英文的正则
            regexEnglish = new System.Text.RegularExpressions.Regex("^[A-Za-z]+$");

            #region "汉字Unicode对应的汉字拼音列表"
            // Each key is the smallest folded code that spells the given syllable, and a code
            // belongs to the syllable of the largest key not above it. Keys are added in strictly
            // ascending order from -20319 to -10247, and the scan in GetSpellListValue depends on
            // getting them back in that order. Adding a duplicate key would make Add throw inside
            // the static constructor, leaving the whole type unusable.
            dtnSpellList = new Dictionary<int, string>();
            dtnSpellList.Add(-20319, "a");
            dtnSpellList.Add(-20317, "ai");
            dtnSpellList.Add(-20304, "an");
            dtnSpellList.Add(-20295, "ang");
            dtnSpellList.Add(-20292, "ao");
            dtnSpellList.Add(-20283, "ba");
            dtnSpellList.Add(-20265, "bai");
            dtnSpellList.Add(-20257, "ban");
            dtnSpellList.Add(-20242, "bang");
            dtnSpellList.Add(-20230, "bao");
            dtnSpellList.Add(-20051, "bei");
            dtnSpellList.Add(-20036, "ben");
            dtnSpellList.Add(-20032, "beng");
            dtnSpellList.Add(-20026, "bi");
            dtnSpellList.Add(-20002, "bian");
            dtnSpellList.Add(-19990, "biao");
            dtnSpellList.Add(-19986, "bie");
            dtnSpellList.Add(-19982, "bin");
            dtnSpellList.Add(-19976, "bing");
            dtnSpellList.Add(-19805, "bo");
            dtnSpellList.Add(-19784, "bu");
            dtnSpellList.Add(-19775, "ca");
            dtnSpellList.Add(-19774, "cai");
            dtnSpellList.Add(-19763, "can");
            dtnSpellList.Add(-19756, "cang");
            dtnSpellList.Add(-19751, "cao");
            dtnSpellList.Add(-19746, "ce");
            dtnSpellList.Add(-19741, "ceng");
            dtnSpellList.Add(-19739, "cha");
            dtnSpellList.Add(-19728, "chai");
            dtnSpellList.Add(-19725, "chan");
            dtnSpellList.Add(-19715, "chang");
            dtnSpellList.Add(-19540, "chao");
            dtnSpellList.Add(-19531, "che");
            dtnSpellList.Add(-19525, "chen");
            dtnSpellList.Add(-19515, "cheng");
            dtnSpellList.Add(-19500, "chi");
            dtnSpellList.Add(-19484, "chong");
            dtnSpellList.Add(-19479, "chou");
            dtnSpellList.Add(-19467, "chu");
            dtnSpellList.Add(-19289, "chuai");
            dtnSpellList.Add(-19288, "chuan");
            dtnSpellList.Add(-19281, "chuang");
            dtnSpellList.Add(-19275, "chui");
            dtnSpellList.Add(-19270, "chun");
            dtnSpellList.Add(-19263, "chuo");
            dtnSpellList.Add(-19261, "ci");
            dtnSpellList.Add(-19249, "cong");
            dtnSpellList.Add(-19243, "cou");
            dtnSpellList.Add(-19242, "cu");
            dtnSpellList.Add(-19238, "cuan");
            dtnSpellList.Add(-19235, "cui");
            dtnSpellList.Add(-19227, "cun");
            dtnSpellList.Add(-19224, "cuo");
            dtnSpellList.Add(-19218, "da");
            dtnSpellList.Add(-19212, "dai");
            dtnSpellList.Add(-19038, "dan");
            dtnSpellList.Add(-19023, "dang");
            dtnSpellList.Add(-19018, "dao");
            dtnSpellList.Add(-19006, "de");
            dtnSpellList.Add(-19003, "deng");
            dtnSpellList.Add(-18996, "di");
            dtnSpellList.Add(-18977, "dian");
            dtnSpellList.Add(-18961, "diao");
            dtnSpellList.Add(-18952, "die");
            dtnSpellList.Add(-18783, "ding");
            dtnSpellList.Add(-18774, "diu");
            dtnSpellList.Add(-18773, "dong");
            dtnSpellList.Add(-18763, "dou");
            dtnSpellList.Add(-18756, "du");
            dtnSpellList.Add(-18741, "duan");
            dtnSpellList.Add(-18735, "dui");
            dtnSpellList.Add(-18731, "dun");
            dtnSpellList.Add(-18722, "duo");
            dtnSpellList.Add(-18710, "e");
            dtnSpellList.Add(-18697, "en");
            dtnSpellList.Add(-18696, "er");
            dtnSpellList.Add(-18526, "fa");
            dtnSpellList.Add(-18518, "fan");
            dtnSpellList.Add(-18501, "fang");
            dtnSpellList.Add(-18490, "fei");
            dtnSpellList.Add(-18478, "fen");
            dtnSpellList.Add(-18463, "feng");
            dtnSpellList.Add(-18448, "fo");
            dtnSpellList.Add(-18447, "fou");
            dtnSpellList.Add(-18446, "fu");
            dtnSpellList.Add(-18239, "ga");
            dtnSpellList.Add(-18237, "gai");
            dtnSpellList.Add(-18231, "gan");
            dtnSpellList.Add(-18220, "gang");
            dtnSpellList.Add(-18211, "gao");
            dtnSpellList.Add(-18201, "ge");
            dtnSpellList.Add(-18184, "gei");
            dtnSpellList.Add(-18183, "gen");
            dtnSpellList.Add(-18181, "geng");
            dtnSpellList.Add(-18012, "gong");
            dtnSpellList.Add(-17997, "gou");
            dtnSpellList.Add(-17988, "gu");
            dtnSpellList.Add(-17970, "gua");
            dtnSpellList.Add(-17964, "guai");
            dtnSpellList.Add(-17961, "guan");
            dtnSpellList.Add(-17950, "guang");
            dtnSpellList.Add(-17947, "gui");
            dtnSpellList.Add(-17931, "gun");
            dtnSpellList.Add(-17928, "guo");
            dtnSpellList.Add(-17922, "ha");
            dtnSpellList.Add(-17759, "hai");
            dtnSpellList.Add(-17752, "han");
            dtnSpellList.Add(-17733, "hang");
            dtnSpellList.Add(-17730, "hao");
            dtnSpellList.Add(-17721, "he");
            dtnSpellList.Add(-17703, "hei");
            dtnSpellList.Add(-17701, "hen");
            dtnSpellList.Add(-17697, "heng");
            dtnSpellList.Add(-17692, "hong");
            dtnSpellList.Add(-17683, "hou");
            dtnSpellList.Add(-17676, "hu");
            dtnSpellList.Add(-17496, "hua");
            dtnSpellList.Add(-17487, "huai");
            dtnSpellList.Add(-17482, "huan");
            dtnSpellList.Add(-17468, "huang");
            dtnSpellList.Add(-17454, "hui");
            dtnSpellList.Add(-17433, "hun");
            dtnSpellList.Add(-17427, "huo");
            dtnSpellList.Add(-17417, "ji");
            dtnSpellList.Add(-17202, "jia");
            dtnSpellList.Add(-17185, "jian");
            dtnSpellList.Add(-16983, "jiang");
            dtnSpellList.Add(-16970, "jiao");
            dtnSpellList.Add(-16942, "jie");
            dtnSpellList.Add(-16915, "jin");
            dtnSpellList.Add(-16733, "jing");
            dtnSpellList.Add(-16708, "jiong");
            dtnSpellList.Add(-16706, "jiu");
            dtnSpellList.Add(-16689, "ju");
            dtnSpellList.Add(-16664, "juan");
            dtnSpellList.Add(-16657, "jue");
            dtnSpellList.Add(-16647, "jun");
            dtnSpellList.Add(-16474, "ka");
            dtnSpellList.Add(-16470, "kai");
            dtnSpellList.Add(-16465, "kan");
            dtnSpellList.Add(-16459, "kang");
            dtnSpellList.Add(-16452, "kao");
            dtnSpellList.Add(-16448, "ke");
            dtnSpellList.Add(-16433, "ken");
            dtnSpellList.Add(-16429, "keng");
            dtnSpellList.Add(-16427, "kong");
            dtnSpellList.Add(-16423, "kou");
            dtnSpellList.Add(-16419, "ku");
            dtnSpellList.Add(-16412, "kua");
            dtnSpellList.Add(-16407, "kuai");
            dtnSpellList.Add(-16403, "kuan");
            dtnSpellList.Add(-16401, "kuang");
            dtnSpellList.Add(-16393, "kui");
            dtnSpellList.Add(-16220, "kun");
            dtnSpellList.Add(-16216, "kuo");
            dtnSpellList.Add(-16212, "la");
            dtnSpellList.Add(-16205, "lai");
            dtnSpellList.Add(-16202, "lan");
            dtnSpellList.Add(-16187, "lang");
            dtnSpellList.Add(-16180, "lao");
            dtnSpellList.Add(-16171, "le");
            dtnSpellList.Add(-16169, "lei");
            dtnSpellList.Add(-16158, "leng");
            dtnSpellList.Add(-16155, "li");
            dtnSpellList.Add(-15959, "lia");
            dtnSpellList.Add(-15958, "lian");
            dtnSpellList.Add(-15944, "liang");
            dtnSpellList.Add(-15933, "liao");
            dtnSpellList.Add(-15920, "lie");
            dtnSpellList.Add(-15915, "lin");
            dtnSpellList.Add(-15903, "ling");
            dtnSpellList.Add(-15889, "liu");
            dtnSpellList.Add(-15878, "long");
            dtnSpellList.Add(-15707, "lou");
            dtnSpellList.Add(-15701, "lu");
            dtnSpellList.Add(-15681, "lv");
            dtnSpellList.Add(-15667, "luan");
            dtnSpellList.Add(-15661, "lue");
            dtnSpellList.Add(-15659, "lun");
            dtnSpellList.Add(-15652, "luo");
            dtnSpellList.Add(-15640, "ma");
            dtnSpellList.Add(-15631, "mai");
            dtnSpellList.Add(-15625, "man");
            dtnSpellList.Add(-15454, "mang");
            dtnSpellList.Add(-15448, "mao");
            dtnSpellList.Add(-15436, "me");
            dtnSpellList.Add(-15435, "mei");
            dtnSpellList.Add(-15419, "men");
            dtnSpellList.Add(-15416, "meng");
            dtnSpellList.Add(-15408, "mi");
            dtnSpellList.Add(-15394, "mian");
            dtnSpellList.Add(-15385, "miao");
            dtnSpellList.Add(-15377, "mie");
            dtnSpellList.Add(-15375, "min");
            dtnSpellList.Add(-15369, "ming");
            dtnSpellList.Add(-15363, "miu");
            dtnSpellList.Add(-15362, "mo");
            dtnSpellList.Add(-15183, "mou");
            dtnSpellList.Add(-15180, "mu");
            dtnSpellList.Add(-15165, "na");
            dtnSpellList.Add(-15158, "nai");
            dtnSpellList.Add(-15153, "nan");
            dtnSpellList.Add(-15150, "nang");
            dtnSpellList.Add(-15149, "nao");
            dtnSpellList.Add(-15144, "ne");
            dtnSpellList.Add(-15143, "nei");
            dtnSpellList.Add(-15141, "nen");
            dtnSpellList.Add(-15140, "neng");
            dtnSpellList.Add(-15139, "ni");
            dtnSpellList.Add(-15128, "nian");
            dtnSpellList.Add(-15121, "niang");
            dtnSpellList.Add(-15119, "niao");
            dtnSpellList.Add(-15117, "nie");
            dtnSpellList.Add(-15110, "nin");
            dtnSpellList.Add(-15109, "ning");
            dtnSpellList.Add(-14941, "niu");
            dtnSpellList.Add(-14937, "nong");
            dtnSpellList.Add(-14933, "nu");
            dtnSpellList.Add(-14930, "nv");
            dtnSpellList.Add(-14929, "nuan");
            dtnSpellList.Add(-14928, "nue");
            dtnSpellList.Add(-14926, "nuo");
            dtnSpellList.Add(-14922, "o");
            dtnSpellList.Add(-14921, "ou");
            dtnSpellList.Add(-14914, "pa");
            dtnSpellList.Add(-14908, "pai");
            dtnSpellList.Add(-14902, "pan");
            dtnSpellList.Add(-14894, "pang");
            dtnSpellList.Add(-14889, "pao");
            dtnSpellList.Add(-14882, "pei");
            dtnSpellList.Add(-14873, "pen");
            dtnSpellList.Add(-14871, "peng");
            dtnSpellList.Add(-14857, "pi");
            dtnSpellList.Add(-14678, "pian");
            dtnSpellList.Add(-14674, "piao");
            dtnSpellList.Add(-14670, "pie");
            dtnSpellList.Add(-14668, "pin");
            dtnSpellList.Add(-14663, "ping");
            dtnSpellList.Add(-14654, "po");
            dtnSpellList.Add(-14645, "pu");
            dtnSpellList.Add(-14630, "qi");
            dtnSpellList.Add(-14594, "qia");
            dtnSpellList.Add(-14429, "qian");
            dtnSpellList.Add(-14407, "qiang");
            dtnSpellList.Add(-14399, "qiao");
            dtnSpellList.Add(-14384, "qie");
            dtnSpellList.Add(-14379, "qin");
            dtnSpellList.Add(-14368, "qing");
            dtnSpellList.Add(-14355, "qiong");
            dtnSpellList.Add(-14353, "qiu");
            dtnSpellList.Add(-14345, "qu");
            dtnSpellList.Add(-14170, "quan");
            dtnSpellList.Add(-14159, "que");
            dtnSpellList.Add(-14151, "qun");
            dtnSpellList.Add(-14149, "ran");
            dtnSpellList.Add(-14145, "rang");
            dtnSpellList.Add(-14140, "rao");
            dtnSpellList.Add(-14137, "re");
            dtnSpellList.Add(-14135, "ren");
            dtnSpellList.Add(-14125, "reng");
            dtnSpellList.Add(-14123, "ri");
            dtnSpellList.Add(-14122, "rong");
            dtnSpellList.Add(-14112, "rou");
            dtnSpellList.Add(-14109, "ru");
            dtnSpellList.Add(-14099, "ruan");
            dtnSpellList.Add(-14097, "rui");
            dtnSpellList.Add(-14094, "run");
            dtnSpellList.Add(-14092, "ruo");
            dtnSpellList.Add(-14090, "sa");
            dtnSpellList.Add(-14087, "sai");
            dtnSpellList.Add(-14083, "san");
            dtnSpellList.Add(-13917, "sang");
            dtnSpellList.Add(-13914, "sao");
            dtnSpellList.Add(-13910, "se");
            dtnSpellList.Add(-13907, "sen");
            dtnSpellList.Add(-13906, "seng");
            dtnSpellList.Add(-13905, "sha");
            dtnSpellList.Add(-13896, "shai");
            dtnSpellList.Add(-13894, "shan");
            dtnSpellList.Add(-13878, "shang");
            dtnSpellList.Add(-13870, "shao");
            dtnSpellList.Add(-13859, "she");
            dtnSpellList.Add(-13847, "shen");
            dtnSpellList.Add(-13831, "sheng");
            dtnSpellList.Add(-13658, "shi");
            dtnSpellList.Add(-13611, "shou");
            dtnSpellList.Add(-13601, "shu");
            dtnSpellList.Add(-13406, "shua");
            dtnSpellList.Add(-13404, "shuai");
            dtnSpellList.Add(-13400, "shuan");
            dtnSpellList.Add(-13398, "shuang");
            dtnSpellList.Add(-13395, "shui");
            dtnSpellList.Add(-13391, "shun");
            dtnSpellList.Add(-13387, "shuo");
            dtnSpellList.Add(-13383, "si");
            dtnSpellList.Add(-13367, "song");
            dtnSpellList.Add(-13359, "sou");
            dtnSpellList.Add(-13356, "su");
            dtnSpellList.Add(-13343, "suan");
            dtnSpellList.Add(-13340, "sui");
            dtnSpellList.Add(-13329, "sun");
            dtnSpellList.Add(-13326, "suo");
            dtnSpellList.Add(-13318, "ta");
            dtnSpellList.Add(-13147, "tai");
            dtnSpellList.Add(-13138, "tan");
            dtnSpellList.Add(-13120, "tang");
            dtnSpellList.Add(-13107, "tao");
            dtnSpellList.Add(-13096, "te");
            dtnSpellList.Add(-13095, "teng");
            dtnSpellList.Add(-13091, "ti");
            dtnSpellList.Add(-13076, "tian");
            dtnSpellList.Add(-13068, "tiao");
            dtnSpellList.Add(-13063, "tie");
            dtnSpellList.Add(-13060, "ting");
            dtnSpellList.Add(-12888, "tong");
            dtnSpellList.Add(-12875, "tou");
            dtnSpellList.Add(-12871, "tu");
            dtnSpellList.Add(-12860, "tuan");
            dtnSpellList.Add(-12858, "tui");
            dtnSpellList.Add(-12852, "tun");
            dtnSpellList.Add(-12849, "tuo");
            dtnSpellList.Add(-12838, "wa");
            dtnSpellList.Add(-12831, "wai");
            dtnSpellList.Add(-12829, "wan");
            dtnSpellList.Add(-12812, "wang");
            dtnSpellList.Add(-12802, "wei");
            dtnSpellList.Add(-12607, "wen");
            dtnSpellList.Add(-12597, "weng");
            dtnSpellList.Add(-12594, "wo");
            dtnSpellList.Add(-12585, "wu");
            dtnSpellList.Add(-12556, "xi");
            dtnSpellList.Add(-12359, "xia");
            dtnSpellList.Add(-12346, "xian");
            dtnSpellList.Add(-12320, "xiang");
            dtnSpellList.Add(-12300, "xiao");
            dtnSpellList.Add(-12120, "xie");
            dtnSpellList.Add(-12099, "xin");
            dtnSpellList.Add(-12089, "xing");
            dtnSpellList.Add(-12074, "xiong");
            dtnSpellList.Add(-12067, "xiu");
            dtnSpellList.Add(-12058, "xu");
            dtnSpellList.Add(-12039, "xuan");
            dtnSpellList.Add(-11867, "xue");
            dtnSpellList.Add(-11861, "xun");
            dtnSpellList.Add(-11847, "ya");
            dtnSpellList.Add(-11831, "yan");
            dtnSpellList.Add(-11798, "yang");
            dtnSpellList.Add(-11781, "yao");
            dtnSpellList.Add(-11604, "ye");
            dtnSpellList.Add(-11589, "yi");
            dtnSpellList.Add(-11536, "yin");
            dtnSpellList.Add(-11358, "ying");
            dtnSpellList.Add(-11340, "yo");
            dtnSpellList.Add(-11339, "yong");
            dtnSpellList.Add(-11324, "you");
            dtnSpellList.Add(-11303, "yu");
            dtnSpellList.Add(-11097, "yuan");
            dtnSpellList.Add(-11077, "yue");
            dtnSpellList.Add(-11067, "yun");
            dtnSpellList.Add(-11055, "za");
            dtnSpellList.Add(-11052, "zai");
            dtnSpellList.Add(-11045, "zan");
            dtnSpellList.Add(-11041, "zang");
            dtnSpellList.Add(-11038, "zao");
            dtnSpellList.Add(-11024, "ze");
            dtnSpellList.Add(-11020, "zei");
            dtnSpellList.Add(-11019, "zen");
            dtnSpellList.Add(-11018, "zeng");
            dtnSpellList.Add(-11014, "zha");
            dtnSpellList.Add(-10838, "zhai");
            dtnSpellList.Add(-10832, "zhan");
            dtnSpellList.Add(-10815, "zhang");
            dtnSpellList.Add(-10800, "zhao");
            dtnSpellList.Add(-10790, "zhe");
            dtnSpellList.Add(-10780, "zhen");
            dtnSpellList.Add(-10764, "zheng");
            dtnSpellList.Add(-10587, "zhi");
            dtnSpellList.Add(-10544, "zhong");
            dtnSpellList.Add(-10533, "zhou");
            dtnSpellList.Add(-10519, "zhu");
            dtnSpellList.Add(-10331, "zhua");
            dtnSpellList.Add(-10329, "zhuai");
            dtnSpellList.Add(-10328, "zhuan");
            dtnSpellList.Add(-10322, "zhuang");
            dtnSpellList.Add(-10315, "zhui");
            dtnSpellList.Add(-10309, "zhun");
            dtnSpellList.Add(-10307, "zhuo");
            dtnSpellList.Add(-10296, "zi");
            dtnSpellList.Add(-10281, "zong");
            dtnSpellList.Add(-10274, "zou");
            dtnSpellList.Add(-10270, "zu");
            dtnSpellList.Add(-10262, "zuan");
            dtnSpellList.Add(-10260, "zui");
            dtnSpellList.Add(-10256, "zun");
            dtnSpellList.Add(-10254, "zuo");
            // This last entry repeats zuo and acts as the upper bound. A code between -10254 and
            // -10247 meets this key first in the scan and takes zuo from the key before it, and
            // -10247 itself matches directly. The range check in GetSpellListValue rejects every
            // code above it.
            dtnSpellList.Add(-10247, "zuo");

            #endregion

        }
        #endregion


        #region "根据字符的Unicode码获取值对应的字母"
        /// <summary>
        /// 根据字符的Unicode码获取值对应的字母
        /// </summary>
        /// <param name="charValue">字符的Unicode码</param>
        /// <returns>拼音字母</returns>
        private static string GetSpellListValue(int charValue)
        {
            // Stays empty only when the code is outside the table. Inside the table, either the
            // direct lookup or the scan always assigns a syllable.
            string result = "";
            // Rejects codes below the first key or above the last, so the scan below always meets
            // a key at or above the code and never runs off the end. For example, -20320 and
            // -10246 both return an empty string.
            if (charValue < -20319 || charValue > -10247)
            {
                return "";
            }
            // An exact key is the start of a syllable's range and needs no scan.
            if (dtnSpellList.ContainsKey(charValue))
            {
                result = dtnSpellList[charValue];
            }
            else
            {
                // Seeds the previous key with the smallest key. Codes below it were already
                // rejected and -20319 itself is an exact key, so the first loop pass always sets
                // this same value again before any match can happen.
                int prevvalue = dtnSpellList.Keys.First<int>();
                foreach (int key in dtnSpellList.Keys)
                {
                    // Worked example for code -20300: keys -20319, -20317 and -20304 are all below
                    // it and each becomes the previous key in turn. -20295 is the first key not
                    // below it, so the result is the syllable of -20304, which is an. The scan is
                    // linear over several hundred keys for each character that is not an exact
                    // key.
                    if (key >= charValue)
                    {
                        // Takes the syllable of the nearest key below the code, not of the key
                        // that ended the scan.
                        result = dtnSpellList[prevvalue];
                        break;
                    }
                    // Only keys below the code reach this line, so when the loop breaks the
                    // previous key is the nearest key under the code.
                    prevvalue = key;
                }
            }
            return result;
        }
        #endregion

        #region ""

        /// <summary>
        /// 判断是否是中文
        /// </summary>
        /// <param name="strText">判断的字符串</param>
        /// <returns>true：中文；false：非中文</returns>
        public static bool JudgeIsChinese(string strText)
        {
            // The pattern is anchored at both ends with no repetition, so only a string of exactly
            // one character from 一 to 龥 matches. ChineseToSpell passes single characters; a longer
            // string returns false. A null string makes IsMatch throw ArgumentNullException.
            if (regexChinese.IsMatch(strText))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断是否为英文
        /// </summary>
        /// <param name="strText">判断的字符串</param>
        /// <returns>true：英文；false：非英文</returns>
        public static bool JudgeIsEnglish(string strText)
        {
            // Requires one or more ASCII letters and nothing else. An empty string, digits, spaces
            // or accented letters return false, and null throws ArgumentNullException.
            if (regexEnglish.IsMatch(strText))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 汉字转成拼音，支持传回中文
        /// </summary>
        /// <param name="strChineseText">中文字符</param>
        /// <param name="bIsAddJing">是否加#/井-true;false</param>
        /// <returns>转换的拼音</returns>
        public static string ChineseToSpell(string strChineseText, bool bIsAddJing = false)
        {
            //拼音
            System.Text.StringBuilder reval = new System.Text.StringBuilder();

            //ASCII码
            byte[] overall = new byte[2];
            int hanChaValue = 0;
            int heightPa = 0;
            int lowPa = 0;
            //转成单个字符遍历转换
            foreach (char strOne in strChineseText.ToCharArray())
            {
                // Each character is tested as Chinese first, then as an English letter, and
                // otherwise falls through. Every character adds at most one piece to the result,
                // so the output keeps the input's order. An empty string returns an empty string;
                // a null string throws at ToCharArray.
                if (JudgeIsChinese(strOne.ToString()))  //判断是否为中文
                {
                    //汉字GB码转换为Ascii码公式：GB(汉字)=Ascii(汉字)+ 65535 + 1
                    overall = System.Text.Encoding.Default.GetBytes(strOne.ToString());
                    // Only the first two bytes are read, so the folded value depends on what the
                    // process's default encoding produces for the character. If it yields fewer
                    // than two bytes, reading overall[1] throws IndexOutOfRangeException.
                    heightPa = (int)(overall[0]);
                    lowPa = (int)(overall[1]);
                    // Folds the two bytes into one int and shifts it by 65536 into the negative
                    // range the table uses. Example: bytes 176 and 161 give 176*256+161 = 45217,
                    // and 45217 - 65536 = -20319, the first key, which spells a. Two bytes reach
                    // at most 65535, so the folded value is at most -1.
                    hanChaValue = heightPa * 256 + lowPa - 65536; //需要减去65536才能在dtnSpellList里找到对应拼音
                    if (hanChaValue > 0 && hanChaValue < 160)
                    {
                        //单个字按原值插入，防止忽略掉希腊语一些无法拼音的字符
                        reval.Append(strOne);
                    }
                    else
                    {
                        //根据Ascii取拼音
                        if (-9254 == hanChaValue)
                        {
                            // These three codes lie above -10247, outside the table's range, where
                            // GetSpellListValue would return an empty string. Each is therefore
                            // given a fixed syllable here, before the general lookup.
                            reval.Append("zhen");
                        }
                        else if (-7226 == hanChaValue)
                        {
                            reval.Append("yan");
                        }
                        else if (-3630 == hanChaValue)
                        {
                            reval.Append("zhu");
                        }
                        else
                        {
                            // Any other code goes through the range lookup. A code outside -20319
                            // to -10247 appends nothing, so that character disappears from the
                            // output.
                            reval.Append(GetSpellListValue(hanChaValue));
                        }
                    }
                }
                else if (JudgeIsEnglish(strOne.ToString()))  //判断字符是否为英文格式
                {
                    // ASCII letters are kept as they are, with their case unchanged.
                    reval.Append(strOne);
                }
                else
                {
                    // Digits, spaces, punctuation and characters outside the regexChinese range
                    // all land here.
                    if (bIsAddJing == true)
                    {
                        // The 井 marker goes before the character. ChineseToShortSpell keeps only
                        // the first character of each piece, so with this flag set it yields 井
                        // instead of the character itself.
                        reval.Append("井" + strOne.ToString());
                    }
                    else
                    {
                        reval.Append(strOne);
                    }
                }
            }
            // Syllables are joined with no separator, so where one syllable ends and the next
            // begins cannot be recovered from the string alone.
            return reval.ToString();
        }

        /// <summary>
        /// 汉字转成拼音首字母（大写）
        /// </summary>
        /// <param name="strChineseText">中文字符</param>
        /// <param name="bIsAddJing">#/井</param>
        /// <returns>拼音首字母</returns>
        public static string ChineseToShortSpell(string strChineseText, bool bIsAddJing = false)
        {
            //拼音
            System.Text.StringBuilder reval = new System.Text.StringBuilder();
            // Holds the spelling of the current character only and is replaced on every pass.
            string strShortSpell = "";
            // Each character is spelled on its own, so every character contributes at most one
            // initial. Example with bIsAddJing false: input a1 gives A and then 1, so the result
            // is A1. With bIsAddJing true, 1 spells as 井1 and contributes 井, giving A井.
            foreach (char strOne in strChineseText)
            {
                strShortSpell = ChineseToSpell(strOne.ToString(), bIsAddJing);
                // A Chinese character whose code falls outside the table spells as an empty string
                // and is skipped here. It leaves no initial, so the result can be shorter than the
                // input.
                if (!string.IsNullOrEmpty(strShortSpell))
                {
                    // Upper-casing the whole spelling before taking its first character turns a
                    // lowercase pinyin initial into a capital letter. Digits, punctuation and 井
                    // are unchanged.
                    reval.Append(strShortSpell.ToUpper().Substring(0, 1));
                }
            }

            // An empty input returns an empty string; a null input throws as soon as the loop
            // starts.
            return reval.ToString();
        }

        #endregion

    }
}

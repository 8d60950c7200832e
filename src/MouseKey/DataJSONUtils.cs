/*
 * Converts mouse and keyboard event data to and from flat JSON objects whose field names are the
 * constants below. The create methods write each bean field as an integer property and return the
 * JSON text, or null if building fails. The read methods parse text into a new bean. They return
 * null when the text is not a JSON object, or when any field is missing or is not an integer. The
 * sending side checks for null or empty before passing the text on.
 */
namespace EvsaNia.MouseKey
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 操作JSON数据的类
    /// </summary>
    internal class DataJSONUtils
    {
        public const int KEYBOARD_TYPE = 1;
        public const int MOUSE_TYPE = 2;

        /// <summary>
        /// Mouse field names, shared by createMouseDataJson and readMouseDataJson; renaming one on
        /// only one end leaves the reader unable to parse the other's text.
        /// </summary>
        public static readonly string BUTTON_TYPE = "button_type";
        public static readonly string EVENT_TYPE = "event_type";
        public static readonly string WIDTH = "width";
        public static readonly string HEIGHT = "height";
        public static readonly string POS_X = "x";
        public static readonly string POS_Y = "y";
        public static readonly string DW_DATA = "dw_data";

        /// <summary>
        /// Keyboard field names, shared the same way by the keyboard create and read methods.
        /// </summary>
        public static readonly string KEYEVENT_TYPE = "keyevent_type";
        public static readonly string KEY_CODE = "key_code";

        /// <summary>
        /// 根据鼠标信息生成鼠标json string
        /// </summary>
        /// <param name="bean"></param>
        /// <returns></returns>
        public static string createMouseDataJson(MouseDateBean bean)
        {
            try
            {
                JObject jsonObj = new JObject();
                jsonObj.Add(BUTTON_TYPE, bean.button_type);
                jsonObj.Add(EVENT_TYPE, bean.event_type);
                jsonObj.Add(WIDTH, bean.width);
                jsonObj.Add(HEIGHT, bean.height);
                jsonObj.Add(POS_X, bean.pos_x);
                jsonObj.Add(POS_Y, bean.pos_y);
                jsonObj.Add(DW_DATA, bean.dw_data);
                // JObject.ToString() without arguments gives indented, multi-line JSON, so the
                // length later sent counts the line breaks and spaces too.
                return jsonObj.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取鼠标的json string到mouseDataBean
        /// </summary>
        /// <param name="dataJson"></param>
        /// <returns></returns>
        public static MouseDateBean readMouseDataJson(string dataJson)
        {
            try
            {
                // Text that parses to something other than an object, such as an array, makes this
                // cast throw; the catch below turns that into a null result.
                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(dataJson);
                if (jsonObj != null)
                {
                    MouseDateBean mouseDateBean = new MouseDateBean();
                    // A missing key makes the indexer return null, so ToString throws; a value
                    // such as 1.5 or "abc" makes int.Parse throw; either way the method returns
                    // null. A string value "1" still parses to 1.
                    mouseDateBean.button_type = int.Parse(jsonObj[BUTTON_TYPE].ToString());
                    mouseDateBean.event_type = int.Parse(jsonObj[EVENT_TYPE].ToString());
                    mouseDateBean.width = int.Parse(jsonObj[WIDTH].ToString());
                    mouseDateBean.height = int.Parse(jsonObj[HEIGHT].ToString());
                    mouseDateBean.pos_x = int.Parse(jsonObj[POS_X].ToString());
                    mouseDateBean.pos_y = int.Parse(jsonObj[POS_Y].ToString());
                    mouseDateBean.dw_data = int.Parse(jsonObj[DW_DATA].ToString());
                    return mouseDateBean;
                }
            }
            catch (Exception e)
            {
            }
            // Also reached without an exception when the text is the JSON literal null, which
            // deserializes to a null object.
            return null;
        }

        /// <summary>
        /// 根据键盘信息生成键盘json string
        /// </summary>
        /// <param name="bean"></param>
        /// <returns></returns>
        public static string createKeyboardDataJson(KeyboardDataBean bean)
        {
            try
            {
                JObject jsonObj = new JObject();
                jsonObj.Add(KEYEVENT_TYPE, bean.keyevent_type);
                jsonObj.Add(KEY_CODE, bean.key_code);
                // For a key-down of code 65 this gives an object with keyevent_type 1 and key_code
                // 65.
                return jsonObj.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取键盘的json string到keyboardDataBean
        /// </summary>
        /// <param name="dataJson"></param>
        /// <returns></returns>
        public static KeyboardDataBean readKeyboardDataJson(string dataJson)
        {
            try
            {
                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(dataJson);
                if (jsonObj != null)
                {
                    KeyboardDataBean keyboardDataBean = new KeyboardDataBean();
                    // The same rules as the mouse reader apply: a missing or non-integer field
                    // yields null rather than a partly filled bean.
                    keyboardDataBean.keyevent_type = int.Parse(jsonObj[KEYEVENT_TYPE].ToString());
                    keyboardDataBean.key_code = int.Parse(jsonObj[KEY_CODE].ToString());
                    return keyboardDataBean;
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }

    }
}

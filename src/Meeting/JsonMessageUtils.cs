/*
 * Converts drawing commands between JSON text and point lists scaled to the drawing surface.
 * Outgoing points are divided by the surface width and height, so the JSON carries fractions, and
 * incoming fractions are multiplied by the receiver's size, letting surfaces of different sizes
 * share the same strokes. The message shape is an object with a command string and a params array
 * of objects holding x and y. Both methods return null when they fail.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvsaNia.Meeting
{
    class JsonMessageUtils
    {
        /// <summary>
        /// JSON_COMMAND is the key; the other fields are command values, and the reader copies any
        /// command string as is without comparing it to them.
        /// </summary>
        public static readonly string JSON_COMMAND = "command";
        public static readonly string JSON_COMMAND_CLEAR = "clear";
        public static readonly string JSON_COMMAND_UNDO = "undo";
        public static readonly string JSON_COMMAND_PATH = "path";
        public static readonly string JSON_CAMMAND_ERASER = "eraser";
        public static readonly string JSON_COMMAND_RECT = "rect";
        public static readonly string JSON_COMMAND_ARC = "arc";

        /// <summary>
        /// 解析json字符串为点集合
        /// </summary>
        /// <param name="msg_content">json串</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        /// <returns></returns>
        public static GraffitiBean readMessageJsonFromMsgContent(String msg_content, double width, double height)
        {
            try
            {
                JObject jObject = JObject.Parse(msg_content);
                if (jObject != null)
                {
                    // A message without a command property gives null rather than a bean.
                    if (jObject.Property(JSON_COMMAND) != null)
                    {
                        GraffitiBean bean = new GraffitiBean();
                        bean.command = jObject[JSON_COMMAND].ToString();
                        // params must be an array of objects with numeric x and y; other shapes
                        // raise exceptions that the JsonReaderException handler does not catch, so
                        // they reach the caller.
                        JArray items = (JArray)jObject["params"];
                        for (int i = 0; i < items.Count; i++)
                        {
                            // Fractions are scaled to this surface: x 0.25 with width 800 gives X
                            // 200, and y 0.5 with height 600 gives Y 300.
                            Point pt = new Point()
                                {
                                    X = width * double.Parse(items[i]["x"].ToString()),
                                    Y = height * double.Parse(items[i]["y"].ToString())
                                };

                            bean.PointsCollection.Add(pt);
                        }
                        return bean;
                    }
                }
            }
            catch (JsonReaderException e)
            {
                CylanexConstants.showLog("readMessageJsonFromMsgContent,ex :" + e.Message.ToString());
            }
            // Reached when the text is not valid JSON or the command property is missing.
            return null;
        }

        /// <summary>
        /// 生产json串
        /// </summary>
        /// <param name="type">command类型</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="ptsList">点集合</param>
        /// <returns></returns>
        public static string createMessageJsonFromPointsList(string type, double width, double height, List<Point> ptsList)
        {
            try
            {
                JObject jObj = new JObject();
                jObj.Add(JSON_COMMAND, type);
                JArray jParamsArray = new JArray();
                for (int i = 0; i < ptsList.Count; i++)
                {
                    JObject jBean = new JObject();
                    // The inverse of the reader's scaling: point (200, 300) on an 800 by 600
                    // surface becomes x 0.25 and y 0.5; a zero width or height does not throw
                    // here, since double division yields infinite or NaN values.
                    jBean.Add("x", ptsList[i].X / width);
                    jBean.Add("y", ptsList[i].Y / height);
                    jParamsArray.Add(jBean);
                }
                jObj.Add("params", jParamsArray);
                // JObject.ToString writes indented JSON.
                return jObj.ToString();
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("createMessageJsonFromPointsList,ex :" + e.Message.ToString());
            }
            // Returned when building the JSON throws, for example when ptsList is null.
            return null;
        }

    }
}

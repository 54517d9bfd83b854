using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Toy_Blast;

namespace SpriteReader
{
    /// <summary>
    /// A plist dictionary read from the Android assets: dict becomes PList, array a List of
    /// object, string, integer, real, true and false their values.
    /// </summary>
    public class PList : Dictionary<string, object>
    {
        public void Load(string file)
        {
            XmlDocument document = new XmlDocument();
            using (var stream = Activity1._instance.Assets.Open(file))
            {
                document.Load(stream);
            }
            foreach (KeyValuePair<string, object> keyValue in ReadDict(document.DocumentElement["dict"]))
            {
                this[keyValue.Key] = keyValue.Value;
            }
        }

        static PList ReadDict(XmlElement dict)
        {
            PList result = new PList();
            string key = null;
            foreach (XmlElement element in dict.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name == "key")
                {
                    key = element.InnerText;
                }
                else
                {
                    result[key] = ReadValue(element);
                }
            }
            return result;
        }

        static object ReadValue(XmlElement element)
        {
            switch (element.Name)
            {
                case "dict":
                    return ReadDict(element);
                case "array":
                    return element.ChildNodes.OfType<XmlElement>().Select(ReadValue).ToList();
                case "integer":
                    return int.Parse(element.InnerText, CultureInfo.InvariantCulture);
                case "real":
                    return float.Parse(element.InnerText, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                default:
                    return element.InnerText;
            }
        }
    }

    /// <summary>
    /// One frame of a sprite sheet: "{{x,y},{w,h}}" gives the source rectangle; a rotated frame
    /// lies turned a quarter clockwise in the atlas and is drawn turned back.
    /// </summary>
    public class SpriteFrame
    {
        public Rectangle _source;
        public float angle;
        public Vector2 center;

        public SpriteFrame(string frame, bool rotated, bool flipped, bool isBubble)
        {
            int[] v = frame.Split(new[] { '{', '}', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            _source = rotated ? new Rectangle(v[0], v[1], v[3], v[2]) : new Rectangle(v[0], v[1], v[2], v[3]);
            angle = rotated ? -MathHelper.PiOver2 : 0f;
            center = new Vector2(_source.Width / 2f, _source.Height / 2f);
        }
    }
}

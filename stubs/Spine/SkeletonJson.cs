// Stand-in for spine-csharp's SkeletonJson: reads a Spine JSON export into SkeletonData — bones, slots, skins (3.x
// object or 4.x array form, region and mesh attachments), events, and each animation's duration (its last key time)
// and keyed events. Timelines themselves are not kept: nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class SkeletonJson
    {
        /// <summary>Multiplies the bone positions and lengths (SkeletonDataAsset.scale).</summary>
        public float Scale = 1f;

        /// <summary>
        /// The string is the JSON text itself, not a file path, and no attachment loader is used.
        /// </summary>
        public SkeletonData ReadSkeletonData(string json)
        {
            JObject root = JObject.Parse(json);
            SkeletonData data = new SkeletonData();
            foreach (JObject b in Items(root["bones"]))
            {
                string parent = (string)b["parent"];
                // An unknown parent name leaves parent null here, where Spine throws.
                data.bones.Add(new BoneData
                {
                    index = data.bones.Count,
                    name = (string)b["name"],
                    parent = parent == null ? null : data.FindBone(parent),
                    length = ReadFloat(b, "length", 0f) * Scale,
                    x = ReadFloat(b, "x", 0f) * Scale,
                    y = ReadFloat(b, "y", 0f) * Scale,
                    rotation = ReadFloat(b, "rotation", 0f),
                    scaleX = ReadFloat(b, "scaleX", 1f),
                    scaleY = ReadFloat(b, "scaleY", 1f)
                });
            }
            foreach (JObject s in Items(root["slots"]))
            {
                // An unknown bone name leaves boneData null here, where Spine throws.
                SlotData slot = new SlotData { index = data.slots.Count, name = (string)s["name"], boneData = data.FindBone((string)s["bone"]), attachmentName = (string)s["attachment"] };
                string color = (string)s["color"];
                if (color != null && color.Length == 8)
                {
                    slot.r = Hex(color, 0);
                    slot.g = Hex(color, 1);
                    slot.b = Hex(color, 2);
                    slot.a = Hex(color, 3);
                }
                data.slots.Add(slot);
            }
            JToken skins = root["skins"];
            List<KeyValuePair<string, JObject>> skinList = new List<KeyValuePair<string, JObject>>();
            if (skins is JObject)
            {
                skinList.AddRange(((JObject)skins).Properties().Select(p => new KeyValuePair<string, JObject>(p.Name, p.Value as JObject)));
            }
            else
            {
                skinList.AddRange(Items(skins).Select(o => new KeyValuePair<string, JObject>((string)o["name"], o["attachments"] as JObject)));
            }
            List<KeyValuePair<MeshAttachment, string[]>> linked = new List<KeyValuePair<MeshAttachment, string[]>>();
            foreach (KeyValuePair<string, JObject> kv in skinList)
            {
                Skin skin = new Skin(kv.Key);
                foreach (JProperty slotEntry in kv.Value != null ? kv.Value.Properties() : Enumerable.Empty<JProperty>())
                {
                    SlotData slot = data.FindSlot(slotEntry.Name);
                    foreach (JProperty attachmentEntry in ((JObject)slotEntry.Value).Properties())
                    {
                        Attachment attachment = ReadAttachment((JObject)attachmentEntry.Value, attachmentEntry.Name, slotEntry.Name, linked);
                        if (slot != null && attachment != null)
                        {
                            skin.AddAttachment(slot.index, attachmentEntry.Name, attachment);
                        }
                    }
                }
                data.skins.Add(skin);
                if (skin.name == "default")
                {
                    data.defaultSkin = skin;
                }
            }
            foreach (KeyValuePair<MeshAttachment, string[]> link in linked)
            {
                Skin skin = link.Value[0] == null ? data.defaultSkin : data.FindSkin(link.Value[0]);
                SlotData slot = data.FindSlot(link.Value[1]);
                MeshAttachment parent = skin != null && slot != null ? skin.GetAttachment(slot.index, link.Value[2]) as MeshAttachment : null;
                // A missing parent mesh leaves the link unresolved here, where Spine throws.
                if (parent != null)
                {
                    link.Key.ParentMesh = parent;
                    link.Key.UpdateUVs();
                }
            }
            foreach (JProperty e in Properties(root["events"]))
            {
                JObject o = (JObject)e.Value;
                data.events.Add(new EventData { name = e.Name, Int = (int)ReadFloat(o, "int", 0f), Float = ReadFloat(o, "float", 0f), String = (string)o["string"] ?? "" });
            }
            foreach (JProperty a in Properties(root["animations"]))
            {
                float duration = a.Value.SelectTokens("..time").Select(t => (float)t).DefaultIfEmpty(0f).Max();
                Animation animation = new Animation(a.Name, duration);
                foreach (JObject keyed in Items(a.Value["events"]))
                {
                    EventData eventData = data.FindEvent((string)keyed["name"]) ?? new EventData { name = (string)keyed["name"], String = "" };
                    animation.events.Add(new Event
                    {
                        Data = eventData,
                        Time = ReadFloat(keyed, "time", 0f),
                        Int = (int)ReadFloat(keyed, "int", eventData.Int),
                        Float = ReadFloat(keyed, "float", eventData.Float),
                        String = (string)keyed["string"] ?? eventData.String
                    });
                }
                animation.events.Sort((x, y) => x.Time.CompareTo(y.Time));
                data.animations.Add(animation);
            }
            return data;
        }

        static Attachment ReadAttachment(JObject o, string name, string slotName, List<KeyValuePair<MeshAttachment, string[]>> linked)
        {
            name = (string)o["name"] ?? name;
            string type = (string)o["type"] ?? "region";
            if (type == "region")
            {
                return new RegionAttachment(name) { Path = (string)o["path"] ?? name };
            }
            if (type != "mesh" && type != "linkedmesh")
            {
                return null;
            }
            MeshAttachment mesh = new MeshAttachment(name) { Path = (string)o["path"] ?? name };
            if (o["uvs"] != null)
            {
                mesh.RegionUVs = o["uvs"].Select(t => (float)t).ToArray();
                mesh.UpdateUVs();
            }
            if (type == "linkedmesh")
            {
                linked.Add(new KeyValuePair<MeshAttachment, string[]>(mesh, new[] { (string)o["skin"], slotName, (string)o["parent"] }));
            }
            return mesh;
        }

        static IEnumerable<JObject> Items(JToken token)
        {
            return token is JArray ? token.OfType<JObject>() : Enumerable.Empty<JObject>();
        }

        static IEnumerable<JProperty> Properties(JToken token)
        {
            return token is JObject ? ((JObject)token).Properties() : Enumerable.Empty<JProperty>();
        }

        static float ReadFloat(JObject o, string key, float defaultValue)
        {
            JToken t = o[key];
            return t == null ? defaultValue : (float)t;
        }

        static float Hex(string hex, int index)
        {
            return System.Convert.ToInt32(hex.Substring(index * 2, 2), 16) / 255f;
        }
    }
}

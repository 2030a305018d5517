// Stand-in for spine-csharp's Atlas and AtlasRegion: reads a Spine/libGDX .atlas text (pages and regions; 3.x "xy/size/
// orig/offset" or 4.x "bounds/offsets" lines) and works out each region's UVs from its page size.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Spine
{
    public class AtlasPage
    {
        public string name;
        public int width, height;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int x, y, width, height;
        public float u, v, u2, v2;
        public float offsetX, offsetY;
        public int originalWidth, originalHeight;
        public int index = -1;
        public bool rotate;
    }

    public class Atlas
    {
        readonly List<AtlasPage> m_Pages = new List<AtlasPage>();
        readonly List<AtlasRegion> m_Regions = new List<AtlasRegion>();

        /// <summary>
        /// The string is the atlas text itself, not a file path as in Spine's Atlas(string,
        /// TextureLoader). No texture loader is called, so pages carry no texture.
        /// </summary>
        public Atlas(string atlasText)
        {
            AtlasPage page = null;
            AtlasRegion region = null;
            foreach (string rawLine in (atlasText ?? "").Replace("\r", "").Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    page = null;
                    region = null;
                    continue;
                }
                int colon = line.IndexOf(':');
                if (page == null)
                {
                    page = new AtlasPage { name = line };
                    m_Pages.Add(page);
                    continue;
                }
                if (colon < 0)
                {
                    region = new AtlasRegion { page = page, name = line };
                    m_Regions.Add(region);
                    continue;
                }
                string key = line.Substring(0, colon).Trim();
                string[] values = line.Substring(colon + 1).Split(',');
                if (region == null)
                {
                    if (key == "size")
                    {
                        page.width = Int(values, 0);
                        page.height = Int(values, 1);
                    }
                    continue;
                }
                switch (key)
                {
                    case "rotate":
                        string r = values[0].Trim();
                        region.rotate = r == "true" || r == "90";
                        break;
                    case "xy":
                        region.x = Int(values, 0);
                        region.y = Int(values, 1);
                        break;
                    case "size":
                        region.width = Int(values, 0);
                        region.height = Int(values, 1);
                        break;
                    case "bounds":
                        region.x = Int(values, 0);
                        region.y = Int(values, 1);
                        region.width = Int(values, 2);
                        region.height = Int(values, 3);
                        break;
                    case "orig":
                        region.originalWidth = Int(values, 0);
                        region.originalHeight = Int(values, 1);
                        break;
                    case "offset":
                        region.offsetX = Int(values, 0);
                        region.offsetY = Int(values, 1);
                        break;
                    case "offsets":
                        region.offsetX = Int(values, 0);
                        region.offsetY = Int(values, 1);
                        region.originalWidth = Int(values, 2);
                        region.originalHeight = Int(values, 3);
                        break;
                    case "index":
                        region.index = Int(values, 0);
                        break;
                }
            }
            foreach (AtlasRegion r in m_Regions)
            {
                if (r.originalWidth == 0 && r.originalHeight == 0)
                {
                    r.originalWidth = r.width;
                    r.originalHeight = r.height;
                }
                float pw = Math.Max(1, r.page.width), ph = Math.Max(1, r.page.height);
                r.u = r.x / pw;
                r.v = r.y / ph;
                r.u2 = (r.x + (r.rotate ? r.height : r.width)) / pw;
                r.v2 = (r.y + (r.rotate ? r.width : r.height)) / ph;
            }
        }

        public AtlasRegion FindRegion(string name)
        {
            return m_Regions.Find(r => r.name == name);
        }

        static int Int(string[] values, int index)
        {
            return index < values.Length ? int.Parse(values[index].Trim(), CultureInfo.InvariantCulture) : 0;
        }
    }
}

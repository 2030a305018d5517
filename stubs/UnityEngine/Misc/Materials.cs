// Stand-in for Unity's Material, Shader, Gradient, Graphics and ScreenCapture: a material keeps its shader and the
// properties set on it (read back by name); gradients evaluate their keys; nothing is drawn, so a screenshot is the
// main camera's clear colour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known here (nothing is compiled), so Find returns the one shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader s;
            // Unity returns null for a name no shader has; here any name makes a shader on first
            // use.
            if (!s_Shaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }

        public bool isSupported
        {
            // Always true here; Unity gives false for a shader the platform cannot run.
            get { return true; }
        }
    }

    public class Material : Object
    {
        [Serializable]
        class Property
        {
            public string name;
            public Vector4 value;
            public Texture texture;
        }

        Shader m_Shader;
        List<Property> m_Properties = new List<Property>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            m_Shader = source.m_Shader;
            name = source.name;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        Property Find(string propertyName, bool create)
        {
            Property p = m_Properties.FirstOrDefault(x => x.name == propertyName);
            if (p == null && create)
            {
                p = new Property { name = propertyName, value = propertyName == "_Color" ? new Vector4(1f, 1f, 1f, 1f) : Vector4.zero };
                m_Properties.Add(p);
            }
            return p;
        }

        public void SetFloat(string propertyName, float value) { Find(propertyName, true).value = new Vector4(value, 0f, 0f, 0f); }
        public void SetColor(string propertyName, Color value) { Find(propertyName, true).value = value; }
        public void SetVector(string propertyName, Vector4 value) { Find(propertyName, true).value = value; }
        public Vector4 GetVector(string propertyName) { Property p = Find(propertyName, false); return p != null ? p.value : Vector4.zero; }
        public void SetTexture(string propertyName, Texture value) { Find(propertyName, true).texture = value; }
        public Texture GetTexture(string propertyName) { Property p = Find(propertyName, false); return p != null ? p.texture : null; }

        public Color GetColor(string propertyName)
        {
            Property p = Find(propertyName, false);
            return p != null ? (Color)p.value : (propertyName == "_Color" ? Color.white : Color.clear);
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            m_Properties = source.m_Properties.Select(p => new Property { name = p.name, value = p.value, texture = p.texture }).ToList();
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys over 0..1, blended linearly (or held, in Fixed mode) by Evaluate.</summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Select(k => new KeyValuePair<float, Vector4>(k.time, k.color)).ToArray(), time);
            c.a = Sample(m_AlphaKeys.Select(k => new KeyValuePair<float, Vector4>(k.time, new Vector4(k.alpha, 0f, 0f, 0f))).ToArray(), time).x;
            return c;
        }

        Vector4 Sample(KeyValuePair<float, Vector4>[] keys, float t)
        {
            if (keys.Length == 0)
            {
                return Vector4.one;
            }
            if (t <= keys[0].Key)
            {
                return keys[0].Value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].Key)
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return keys[i].Value;
                    }
                    float span = keys[i].Key - keys[i - 1].Key;
                    return Vector4.Lerp(keys[i - 1].Value, keys[i].Value, span > 0f ? (t - keys[i - 1].Key) / span : 1f);
                }
            }
            return keys[keys.Length - 1].Value;
        }

        internal Gradient Copy()
        {
            Gradient g = new Gradient();
            g.mode = mode;
            g.SetKeys(m_ColorKeys, m_AlphaKeys);
            return g;
        }

        internal static Gradient TwoColors(Color start, Color end)
        {
            Gradient g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            return g;
        }
    }

    /// <summary>Drawing calls: nothing is rendered here, so they leave their targets as they are.</summary>
    public static class Graphics
    {
        /// <summary>
        /// Unity copies source into dest, through mat's shader in the second overload; here dest is
        /// left unchanged.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>Screenshots: the file is written at the next frame, showing the main camera's clear colour (nothing is drawn).</summary>
    public static class ScreenCapture
    {
        /// <summary>As on a device (not the editor): the file is persistentDataPath + "/" + filename, whatever filename holds.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Application.persistentDataPath + "/" + filename;
            int scale = Math.Max(1, superSize);
            Action write = null;
            write = () =>
            {
                FrameLoop.RemoveFrameHook(write);
                Camera cam = Camera.main;
                Color32 clear = cam != null ? (Color32)cam.backgroundColor : new Color32(0, 0, 0, 255);
                clear.a = 255;
                Texture2D shot = new Texture2D(Screen.width * scale, Screen.height * scale, TextureFormat.RGB24, false);
                shot.SetPixels32(Enumerable.Repeat(clear, shot.width * shot.height).ToArray());
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllBytes(path, shot.EncodeToPNG());
            };
            FrameLoop.AddFrameHook(write);
        }
    }
}

/*
 * Loads named blocks of material settings from a text data file into static tables and applies one
 * block to a Material on request. loadShaderParam reads the file line by line and fills each
 * block's entries in shaderParams. Shaders are resolved through getShader's cache, textures
 * through baselogic.getShaderTexture, and colors, floats and vectors are parsed into shaderParam
 * entries. setMatShader later finds a block by its name and writes every entry onto the Material.
 * The tables are static and shared, so loadShaderParam must run before any setMatShader call that
 * needs its blocks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class actorshader
{
    /// <summary>
    /// Tells which shaderParam field holds the value and which Material setter setMatShader uses
    /// for it.
    /// </summary>
    public enum EShaderParamType
    {
        PARAM_SHADERNAME = 0,
        PARAM_TEXTURE = 1,
        PARAM_COLOR = 2,
        PARAM_VECTOR = 3,
        PARAM_FLOAT = 4,
    }


    /// <summary>
    /// Each constructor sets only mParamType and one value field, and the others keep their
    /// defaults, so a reader must pick the field by mParamType, as setMatShader does.
    /// </summary>
    public class shaderParam
    {
        public EShaderParamType mParamType;
        /// <summary>
        /// Holds the Shader for PARAM_SHADERNAME or the Texture for PARAM_TEXTURE; setMatShader
        /// casts it back to that type.
        /// </summary>
        public Object mParamValue;
        public float mParamFloat;
        public Color mParamColor;
        public Vector4 mParamVector;

        public shaderParam(EShaderParamType paramType, Object paramValue)
        {
            mParamType = paramType;
            mParamValue = paramValue;
        }
        public shaderParam(EShaderParamType paramType, Color paramColor)
        {
            mParamType = paramType;
            mParamColor = paramColor;
        }
        public shaderParam(EShaderParamType paramType, Vector4 paramVector)
        {
            mParamType = paramType;
            mParamVector = paramVector;
        }
        public shaderParam(EShaderParamType paramType, float paramFloat)
        {
            mParamType = paramType;
            mParamFloat = paramFloat;
        }
    }

    /// <summary>
    /// Keyed by shader name; a name Shader.Find cannot resolve is stored with a null value and is
    /// not searched for again.
    /// </summary>
    public static Dictionary<string, Shader> shaderCache = new Dictionary<string, Shader>();
    /// <summary>
    /// Maps each block name from the file to its entries, keyed by shader property name; filled by
    /// loadShaderParam and read by setMatShader.
    /// </summary>
    public static Dictionary<string, Dictionary<string, shaderParam>> shaderParams = new Dictionary<string, Dictionary<string, shaderParam>>();

    public static Shader getShader(string name)
    {
        Shader s = null;
        if (shaderCache.TryGetValue(name, out s))
        {
            return s;
        }
        s = Shader.Find(name);
        shaderCache.Add(name, s);
        return s;
    }

    /// <summary>
    /// Parses "key:value" lines into shaderParams; a "name" line opens a block and the keys after it
    /// belong to that block.
    /// </summary>
    public static void loadShaderParam(string shader)
    {
        // A missing file only logs and returns, leaving shaderParams as it was.
        string destPath = baselogic.getDataPath(shader);

        if (!File.Exists(destPath))
        {
            Debug.Log(shader + " - 没有找到");
            return;
        }

        string s = File.ReadAllText(destPath);

        // Lines end in "\r\n" or a bare "\n".
        string[] linestr = s.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        // Current block; it stays null until the first name line, so every other key line must
        // come after one.
        Dictionary<string, shaderParam> param = null;

        for (int i = 0; i < linestr.Length; i++)
        {
            // Only the text before the first colon is the key and the text between the first and
            // second colon is the value, so each line needs at least one colon.
            string[] temp = linestr[i].Split(':');
            string key = temp[0];
            string value = temp[1];
            // Keys matched by none of the branches below are skipped without error, while a key
            // repeated inside one block throws on Add.
            if (key.CompareTo("name") == 0)
            {
                param = new Dictionary<string, shaderParam>();
                // A block name already present throws, also across repeated calls, since
                // shaderParams is static and this method never clears it.
                shaderParams.Add(value, param);
            }
            else if (key.CompareTo("shader") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_SHADERNAME, getShader(value)));
            else if (key.CompareTo("_Color") == 0)
            {
                // Color values have four parts split on baselogic.sepChar, each divided by 255:
                // parts 255, 128, 0, 255 give (1, about 0.502, 0, 1). The other color keys below
                // parse the same way.
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0])/255.0f,float.Parse(parm[1])/255.0f,float.Parse(parm[2])/255.0f,float.Parse(parm[3])/255.0f)));
            }
            else if (key.CompareTo("_RimColor") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0]) / 255.0f, float.Parse(parm[1]) / 255.0f, float.Parse(parm[2]) / 255.0f, float.Parse(parm[3]) / 255.0f)));
            }
            else if (key.CompareTo("_InnerColor") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0]) / 255.0f, float.Parse(parm[1]) / 255.0f, float.Parse(parm[2]) / 255.0f, float.Parse(parm[3]) / 255.0f)));
            }
            else if (key.CompareTo("_RimWidth") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_FLOAT, float.Parse(value)));
            else if (key.CompareTo("_RimPower") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_FLOAT, float.Parse(value)));
            else if (key.CompareTo("_InnerColorPower") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_FLOAT, float.Parse(value)));
            else if (key.CompareTo("_AllPower") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_FLOAT, float.Parse(value)));
            else if (key.CompareTo("_ReflectTex") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_TEXTURE, baselogic.getShaderTexture(value)));
            else if (key.CompareTo("_ReflectTex2") == 0)
                param.Add(key, new shaderParam(EShaderParamType.PARAM_TEXTURE, baselogic.getShaderTexture(value)));
            else if (key.CompareTo("_RefColor") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0]) / 255.0f, float.Parse(parm[1]) / 255.0f, float.Parse(parm[2]) / 255.0f, float.Parse(parm[3]) / 255.0f)));
            }
            else if (key.CompareTo("_RefColor2") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0]) / 255.0f, float.Parse(parm[1]) / 255.0f, float.Parse(parm[2]) / 255.0f, float.Parse(parm[3]) / 255.0f)));
            }
            else if (key.CompareTo("_secondary_Light_color") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_COLOR, new Color(float.Parse(parm[0]) / 255.0f, float.Parse(parm[1]) / 255.0f, float.Parse(parm[2]) / 255.0f, float.Parse(parm[3]) / 255.0f)));
            }
            else if (key.CompareTo("_Reflection_Speed") == 0)
            {
                // Vector values keep their four parsed parts as they are, with no division by 255.
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_VECTOR, new Vector4(float.Parse(parm[0]), float.Parse(parm[1]), float.Parse(parm[2]), float.Parse(parm[3]))));
            }
            else if (key.CompareTo("_Reflection_Speed2") == 0)
            {
                string[] parm = value.Split(baselogic.sepChar);
                param.Add(key, new shaderParam(EShaderParamType.PARAM_VECTOR, new Vector4(float.Parse(parm[0]), float.Parse(parm[1]), float.Parse(parm[2]), float.Parse(parm[3]))));
            }
        }
    }

    /// <summary>
    /// Needs loadShaderParam to have loaded the block named shaderName; an unknown name only logs
    /// and leaves the Material unchanged.
    /// </summary>
    public static void setMatShader(Material mat, string shaderName)
    {
        Dictionary<string, shaderParam> param = null;
        if (!shaderParams.TryGetValue(shaderName, out param))
        {
            Debug.Log("shader - " + shaderName + "没有找到");
            return;
        }

        foreach (KeyValuePair<string, shaderParam> k in param)
        {
            string key = k.Key;
            EShaderParamType keyType = k.Value.mParamType;

            // Each entry is written with the setter for its type, using the entry key as the
            // property name; the shader entry replaces mat.shader instead.
            if (keyType == EShaderParamType.PARAM_SHADERNAME)
                mat.shader = (Shader)k.Value.mParamValue;
            else if (keyType == EShaderParamType.PARAM_TEXTURE)
                mat.SetTexture(key, (Texture)k.Value.mParamValue);
            else if (keyType == EShaderParamType.PARAM_COLOR)
                mat.SetColor(key, k.Value.mParamColor);
            else if (keyType == EShaderParamType.PARAM_FLOAT)
                mat.SetFloat(key, k.Value.mParamFloat);
            else if (keyType == EShaderParamType.PARAM_VECTOR)
                mat.SetVector(key, k.Value.mParamVector);
        }
    }
}

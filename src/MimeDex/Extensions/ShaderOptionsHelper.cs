using System;
using UnityEngine;
using UnityEngine.UI;

namespace MimeDex.Extensions
{
    /// <summary>Reads and writes the shader parameters of a component's material.</summary>
    public interface IShaderOptionsHelper
    {
        float GetFloat(string name);
        void SetFloat(string name, float value);
        int GetInt(string name);
        void SetInt(string name, int value);
        Color GetColor(string name);
        void SetColor(string name, Color value);
        Vector4 GetVector(string name);
        void SetVector(string name, Vector4 value);
    }

    /// <summary>A shader parameter name and the value to give it.</summary>
    [Serializable]
    public class ShaderOption
    {
        public string Name;
        public NumericType Value;
    }

    /// <summary>
    /// Shader parameters of this object's renderer, written on the renderer's own copy of its
    /// material so other objects sharing it are untouched.
    /// </summary>
    public class ShaderOptionsHelper : MonoBehaviour, IShaderOptionsHelper
    {
        protected virtual Material Material => GetComponent<Renderer>().material;

        public float GetFloat(string name) => Material.GetFloat(name);
        public void SetFloat(string name, float value) => Material.SetFloat(name, value);
        public int GetInt(string name) => Material.GetInt(name);
        public void SetInt(string name, int value) => Material.SetInt(name, value);
        public Color GetColor(string name) => Material.GetColor(name);
        public void SetColor(string name, Color value) => Material.SetColor(name, value);
        public Vector4 GetVector(string name) => Material.GetVector(name);
        public void SetVector(string name, Vector4 value) => Material.SetVector(name, value);

        public void SetOption(ShaderOption option)
        {
            switch (option.Value.Type)
            {
                case SupportedTypes.Float: SetFloat(option.Name, option.Value.FloatValue); break;
                case SupportedTypes.Int: SetInt(option.Name, option.Value.IntValue); break;
                case SupportedTypes.Color: SetColor(option.Name, option.Value.ColorValue); break;
                case SupportedTypes.Vector: SetVector(option.Name, option.Value.NumericValue); break;
                default: Debug.LogErrorFormat(this, "Unsupported shader option type {0}", option.Value.Type); break;
            }
        }
    }

    /// <summary>Shader parameters of this object's UI graphic, on a copy of its material made on first use.</summary>
    [RequireComponent(typeof(Graphic))]
    public class UIShaderOptionsHelper : ShaderOptionsHelper
    {
        private Material material;

        protected override Material Material
        {
            get
            {
                if (material == null)
                {
                    var graphic = GetComponent<Graphic>();
                    material = graphic.material != null ? new Material(graphic.material) : new Material(Shader.Find("UI/Default"));
                    graphic.material = material;
                }
                return material;
            }
        }
    }
}

/*
 * Declares an argument-free marker attribute for classes, structs and enums; it holds no data.
 */
using System;

namespace SLua
{
    /// <summary>
    /// 标识要生成binder的类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class CustomLuaClassAttribute : Attribute
    {
        public CustomLuaClassAttribute()
        {
        }
    }
}

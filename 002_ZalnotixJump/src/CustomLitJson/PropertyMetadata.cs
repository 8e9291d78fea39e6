/*
 * A value-type record holding one member's reflection data; each copy is independent.
 */
namespace CustomLitJson
{
    using System;
    using System.Reflection;

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}

/*
 * Unity property attribute that records an enum type for the field it tags.
 */
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    public Type EnumType;

    public BitMaskAttribute(Type enumType)
    {
        EnumType = enumType;
    }
}

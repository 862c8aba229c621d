/*
 * Adds one read-write property to a type being emitted at runtime, backed by a private field
 * through emitted get and set accessors. Attributes then map it to a table column, can mark it as
 * part of a unique index, and attach a JSON converter when it is a string.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Newtonsoft.Json;
using SQLite;

namespace Talbevia.Reports.Util
{
    public static class TypeBuilderExtensions
    {
        public static void CreateProperty(this TypeBuilder tb, string propertyName, string columnName, Type propertyType, bool isKey = false, int keyIndex = -1)
        {
            // The field is private and named _ plus the property name, so only the emitted
            // accessors reach it.
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, 
            propertyType, null);

            // SpecialName marks the method as a property accessor, as C# property accessors are.
            MethodBuilder getPropertyInfoMethodBuilder = tb.DefineMethod("get_" + propertyName, 
            MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, 
            propertyType, Type.EmptyTypes);
            ILGenerator getGenerator = getPropertyInfoMethodBuilder.GetILGenerator();
            // Getter body: load this, load the field from it, return the value.
            getGenerator.Emit(OpCodes.Ldarg_0);
            getGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
            getGenerator.Emit(OpCodes.Ret);

            MethodBuilder setPropMthdBldr = tb.DefineMethod("set_" + propertyName, 
            MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, 
            null, new Type[] { propertyType });

            ILGenerator setGenerator = setPropMthdBldr.GetILGenerator();
            Label modifyProperty = setGenerator.DefineLabel();
            Label exitSet = setGenerator.DefineLabel();
            setGenerator.MarkLabel(modifyProperty);
            // Setter body: load this and the incoming value, store the value into the field,
            // return.
            setGenerator.Emit(OpCodes.Ldarg_0);
            setGenerator.Emit(OpCodes.Ldarg_1);
            setGenerator.Emit(OpCodes.Stfld, fieldBuilder);
            setGenerator.Emit(OpCodes.Nop);
            setGenerator.MarkLabel(exitSet);
            setGenerator.Emit(OpCodes.Ret);

            // Linking both accessors makes reflection report the property as readable and
            // writable.
            propertyBuilder.SetGetMethod(getPropertyInfoMethodBuilder);
            propertyBuilder.SetSetMethod(setPropMthdBldr);
            
            if (isKey)
            {
                // Each key property gets an IndexedAttribute named after the type plus _UK,
                // ordered by keyIndex and unique, so key properties of one type share one
                // composite index: keys 0 and 1 on a type Sales form Sales_UK over both, in that
                // order.
                ConstructorInfo indexedAttributeCtor = typeof(SQLite.IndexedAttribute).GetConstructor(Type.EmptyTypes);
                PropertyInfo indexedAttributeNameProperty = typeof(SQLite.IndexedAttribute).GetProperty(nameof(SQLite.IndexedAttribute.Name));
                PropertyInfo indexedAttributeOrderProperty = typeof(SQLite.IndexedAttribute).GetProperty(nameof(SQLite.IndexedAttribute.Order));
                PropertyInfo indexedAttributeUniqueProperty = typeof(SQLite.IndexedAttribute).GetProperty(nameof(SQLite.IndexedAttribute.Unique));

                var indexedAttribute = new CustomAttributeBuilder(indexedAttributeCtor, new object[] { },
                    new PropertyInfo[]
                    {
                        indexedAttributeNameProperty, 
                        indexedAttributeOrderProperty, 
                        indexedAttributeUniqueProperty
                    },
                    new object[]
                    {
                        tb.Name + "_UK", 
                        keyIndex,
                        true
                    });

                propertyBuilder.SetCustomAttribute(indexedAttribute);
            }

            // Only string properties get a JsonConverterAttribute naming GITrimmingConverter;
            // other types keep default JSON conversion.
            if (propertyType == typeof(string))
            {
                ConstructorInfo jsonConverterAttributeCtor = typeof(JsonConverterAttribute).GetConstructor(new[] { typeof(Type) });
                var jsonConverterAttribute = new CustomAttributeBuilder(jsonConverterAttributeCtor, new object[] { typeof(GITrimmingConverter) });

                propertyBuilder.SetCustomAttribute(jsonConverterAttribute);
            }

            // Add original column name attribute
            {
                // columnName becomes the stored column name, so it can differ from propertyName,
                // e.g. column "Net Sales" behind property NetSales.
                ConstructorInfo columnAttributeCtor = typeof(ColumnAttribute).GetConstructor(new[] { typeof(string) });
                var columnAttribute = new CustomAttributeBuilder(columnAttributeCtor, new object[] { columnName });

                propertyBuilder.SetCustomAttribute(columnAttribute);
            }
        }
    }
}

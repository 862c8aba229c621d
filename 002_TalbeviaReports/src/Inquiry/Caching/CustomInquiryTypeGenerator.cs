/*
 * Builds a CLR class at run time for a generic inquiry, so its rows can be stored in and read from
 * a SQLite table. GetAsync looks the inquiry up in the EDM model and defines a public type in a
 * dynamic in-memory assembly, with one property per declared EDM property. It caches the result by
 * table name under a conditional lock, so each table gets a single type per generator. The type
 * carries an entity attribute and a Table attribute naming the table.
 */
using Microsoft.OData.Edm;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Inquiry.Caching
{
    internal class CustomInquiryTypeGenerator : ManagedDisposableBase, IGenerateCustomInquiryType
    {
        private readonly Lazy<ModuleBuilder> _moduleBuilder;
        private readonly IAsyncConditionalLocker _asyncConditionalLocker;
        private readonly IGetEdmModelEntity _edmEntityTypeGetter;
        private readonly string _assemblyName = "TalbeviaGITypes_" + Guid.NewGuid().ToString("N");
        private readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        private ModuleBuilder ModuleBuilder => _moduleBuilder.Value;

        public CustomInquiryTypeGenerator(IAsyncConditionalLocker asyncConditionalLocker,
            IGetEdmModelEntity edmEntityTypeGetter)
        {
            _asyncConditionalLocker = asyncConditionalLocker;
            _edmEntityTypeGetter = edmEntityTypeGetter;
            // The dynamic assembly is created only on first use, with Run access, so it lives in
            // memory and cannot be saved.
            _moduleBuilder = new Lazy<ModuleBuilder>(() =>
            {
                var assemblyName = new AssemblyName(_assemblyName);
                var appDomain = AppDomain.CurrentDomain;
                var dynAssembly = appDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
                return dynAssembly.DefineDynamicModule("MainModule");
            });
        }

        public async Task<Type> GetAsync(string giName, string tableName, string[] keys)
        {
            Type ret = null;
            // The condition both tests the cache and, on a hit, sets ret through the closure; the
            // build below runs only on a miss.
            await _asyncConditionalLocker.LockAndExecuteIfAsync(() => !_typeCache.TryGetValue(tableName, out ret), async () =>
            {
                var edmEntityType = await _edmEntityTypeGetter.FindEntityAsync(giName);

                // An inquiry missing from the model leaves ret null and caches nothing, so the
                // caller gets null and a later call tries again.
                if (edmEntityType == null)
                    return;

                var typeBuilder = GetNewTypeBuilder(edmEntityType.Name, tableName);
                var takenPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var prop in edmEntityType.DeclaredProperties)
                {
                    string name = prop.Name;
                    var counter = 1;
                    // Names are compared ignoring case, so a clash gets a numeric suffix: a second
                    // 'amount' becomes 'amount_2', and a third 'Amount' becomes 'Amount_3'.
                    while (takenPropertyNames.Contains(name))
                    {
                        counter++;
                        name = prop.Name + "_" + counter;
                    }

                    takenPropertyNames.Add(name);
                    // Passes the EDM name, the unique name, the CLR type, whether the property is
                    // a key, and its key position: 1-based when listed, 0 when not listed, -1 when
                    // no keys were given. With keys {"A","B"}, B gets 2.
                    typeBuilder.CreateProperty(prop.Name, name, GetType(prop),
                        keys != null && keys.Contains(prop.Name), keys == null ? -1 : Array.IndexOf(keys, prop.Name) + 1);
                }

                ret = typeBuilder.CreateType();
                _typeCache.Add(tableName, ret);
            });

            return ret;
        }

        private Type GetType(IEdmProperty prop)    {
            // Nullable EDM value types become nullable CLR types, strings and binary data are both
            // held as string, both date kinds map to DateTime, and any other kind throws.
            return prop.Type.PrimitiveKind() switch
            {
                EdmPrimitiveTypeKind.String => typeof(string),
                EdmPrimitiveTypeKind.Int16 => prop.Type.IsNullable ? typeof(short?) : typeof(short),
                EdmPrimitiveTypeKind.Int32 => prop.Type.IsNullable ? typeof(int?) : typeof(int),
                EdmPrimitiveTypeKind.Int64 => prop.Type.IsNullable ? typeof(long?) : typeof(long),
                EdmPrimitiveTypeKind.DateTimeOffset or EdmPrimitiveTypeKind.Date => prop.Type.IsNullable ? typeof(DateTime?) : typeof(DateTime),
                EdmPrimitiveTypeKind.Boolean => prop.Type.IsNullable ? typeof(bool?) : typeof(bool),
                EdmPrimitiveTypeKind.Decimal => prop.Type.IsNullable ? typeof(decimal?) : typeof(decimal),
                EdmPrimitiveTypeKind.Double => prop.Type.IsNullable ? typeof(double?) : typeof(double),
                EdmPrimitiveTypeKind.Binary => typeof(string),
                EdmPrimitiveTypeKind.Guid => prop.Type.IsNullable ? typeof(Guid?) : typeof(Guid),
                _ => throw new Exception("Unsupportedtype: " + prop.Type.PrimitiveKind().ToString()),
            };
        }

        private TypeBuilder GetNewTypeBuilder(string typeName, string tableName)
        {
            // The type name is the assembly name plus the table name, and the cache in GetAsync
            // keeps the same table from being defined twice in the module.
            var tb = ModuleBuilder.DefineType(_assemblyName + "." + tableName,
                TypeAttributes.Public |
                TypeAttributes.AutoClass |
                TypeAttributes.BeforeFieldInit,
                null);

            // FamANDAssem combined with Family equals the Public access value, so this is a public
            // parameterless constructor.
            tb.DefineDefaultConstructor(
                MethodAttributes.FamANDAssem |
                MethodAttributes.Family |
                MethodAttributes.SpecialName |
                MethodAttributes.RTSpecialName);

            var entityAttr = typeof(AcumaticaEntityAttribute).GetConstructor(new Type[] { typeof(string), typeof(string) });
            // The entity attribute gets the inquiry name and "GL" for the customization project
            // version inquiry (compared ignoring case), or "GI" for any other inquiry.
            var cab = new CustomAttributeBuilder(entityAttr, new object[] { typeName, typeName.Equals(Reports.Constants.CustomizationProjectVersionInquiryName, StringComparison.OrdinalIgnoreCase) ? "GL" : "GI" });
            tb.SetCustomAttribute(cab);

            var tableAttr = typeof(TableAttribute).GetConstructor(new Type[] { typeof(string) });
            var cabTable = new CustomAttributeBuilder(tableAttr, new object[] { tableName });
            tb.SetCustomAttribute(cabTable);

            return tb;
        }

        protected override void OnDispose()
        {
            _asyncConditionalLocker.Dispose();
        }
    }
}

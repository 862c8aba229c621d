// Stand-in for the COM objects Excel hands out (application, workbooks, sheets, ranges...): how the model's classes serve the interop interfaces.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;

namespace ExcelHost
{
    /// <summary>
    /// Base of every object of the in-memory Excel. An instance is made as a proxy class derived
    /// from its model class that also implements the interop interfaces (Workbook, Range...); each
    /// interface member is routed by name and parameter types to the model class's own public
    /// member (properties by their accessors, parameterized properties as get_X methods), so a
    /// member nobody reaches needs no code and throws <see cref="NotSupportedException"/> naming it.
    /// Late-bound calls (the interfaces' dynamic members) reach the same members by name, ignoring
    /// case as COM does.
    /// </summary>
    public abstract class HostObject : IDynamicMetaObjectProvider
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private static readonly ProxyGenerationOptions Options = new ProxyGenerationOptions(new InterfaceMembersOnly());
        private static readonly IInterceptor Router = new MemberRouter();
        private static readonly ConcurrentDictionary<(Type, MethodInfo), MethodInfo> Routes = new ConcurrentDictionary<(Type, MethodInfo), MethodInfo>();

        /// <summary>Creates the model object as a proxy implementing the interfaces.</summary>
        protected static T Create<T>(Type[] interfaces, params object[] constructorArguments) where T : HostObject =>
            (T)Generator.CreateClassProxy(typeof(T), interfaces, Options, constructorArguments, Router);

        /// <summary>This object seen through one of its interfaces.</summary>
        public T As<T>() => (T)(object)this;

        /// <summary>The model class (the proxy class derives from it).</summary>
        internal Type ModelType
        {
            get
            {
                var type = GetType();
                while (type.Assembly.IsDynamic)
                {
                    type = type.BaseType;
                }

                return type;
            }
        }

        /// <summary>The parameterized property reached by indexing the object itself.</summary>
        private const string DefaultMember = "Item";

        /// <summary>
        /// A member the model doesn't name: the property-bag objects (Font, Interior...) keep any
        /// property's value here. Returns false when the member is not served.
        /// </summary>
        protected virtual bool TryServeUnknown(string name, object[] arguments, Type returnType, out object result)
        {
            result = null;
            return false;
        }

        /// <summary>
        /// Late binding goes straight to the model's members by name: the C# binder is not asked
        /// about the proxy class (whose indexer properties it can't read under Mono).
        /// </summary>
        public DynamicMetaObject GetMetaObject(Expression parameter) => new LateBound(parameter, this);

        internal object GetMember(string name)
        {
            object result;
            var property = ModelType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.GetIndexParameters().Length == 0 && property.CanRead)
            {
                return Unwrap(() => property.GetValue(this));
            }

            var getters = Methods("get_" + name).ToList();
            if (getters.Count > 0)
            {
                if (getters.All(g => g.GetParameters().Length == 0))
                {
                    return Invoke(getters[0], new object[0]);
                }

                // A property with parameters: indexed, it takes them; used as a value, it is read without them.
                return new IndexedProperty(this, "get_" + name);
            }

            if (TryServeUnknown("get_" + name, new object[0], typeof(object), out result))
            {
                return result;
            }

            throw NotSupported(name);
        }

        internal object SetMember(string name, object value)
        {
            var property = ModelType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.GetIndexParameters().Length == 0 && property.CanWrite)
            {
                Unwrap(() =>
                {
                    property.SetValue(this, MethodBinding.ConvertArgument(value, property.PropertyType));
                    return null;
                });
                return value;
            }

            if (TryServeUnknown("set_" + name, new[] { value }, typeof(void), out _))
            {
                return value;
            }

            throw NotSupported(name);
        }

        internal object InvokeMember(string name, object[] args, string[] names)
        {
            object result;
            var candidates = Methods(name).Concat(Methods("get_" + name)).ToList();
            if (candidates.Count == 0)
            {
                if (TryServeUnknown(name, args, typeof(object), out result))
                {
                    return result;
                }

                throw NotSupported(name);
            }

            if (!MethodBinding.TryBind(candidates, args, names, out var method, out var arguments))
            {
                throw new ArgumentException($"The Excel stand-in's {ModelType.Name}.{name} takes no such arguments.");
            }

            return Invoke(method, arguments);
        }

        internal object GetIndex(object[] indexes, string[] names)
        {
            if (!MethodBinding.TryBind(Methods("get_" + DefaultMember).ToList(), indexes, names, out var method, out var arguments))
            {
                throw NotSupported("[" + indexes.Length + " index(es)]");
            }

            return Invoke(method, arguments);
        }

        internal object InvokeByName(string methodName, object[] args, string[] names)
        {
            if (!MethodBinding.TryBind(Methods(methodName).ToList(), args, names, out var method, out var arguments))
            {
                throw NotSupported(methodName);
            }

            return Invoke(method, arguments);
        }

        private IEnumerable<MethodInfo> Methods(string name) =>
            ModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.DeclaringType != typeof(object));

        private object Invoke(MethodInfo method, object[] arguments) => Unwrap(() => method.Invoke(this, arguments));

        private static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private NotSupportedException NotSupported(string member) =>
            new NotSupportedException($"The Excel stand-in does not implement {ModelType.Name.Replace("Host", string.Empty)}.{member}.");

        /// <summary>Routes an interface member called on the proxy to the model class's member.</summary>
        private sealed class MemberRouter : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var target = (HostObject)invocation.Proxy;
                var modelType = target.ModelType;
                var interfaceMethod = invocation.Method;
                var method = Routes.GetOrAdd((modelType, interfaceMethod), key => FindRoute(key.Item1, key.Item2));

                if (method == null)
                {
                    if (target.TryServeUnknown(interfaceMethod.Name, invocation.Arguments, interfaceMethod.ReturnType, out var served))
                    {
                        invocation.ReturnValue = served;
                        return;
                    }

                    throw new NotSupportedException(
                        $"The Excel stand-in does not implement {interfaceMethod.DeclaringType.Name}.{DisplayName(interfaceMethod)}.");
                }

                var parameters = method.GetParameters();
                var arguments = IsParamArray(method) && !(invocation.Arguments.Length == 1 && invocation.Arguments[0] is object[])
                    ? new object[] { invocation.Arguments }
                    : invocation.Arguments
                        .Select((a, i) => MethodBinding.ConvertArgument(a, parameters[i].ParameterType))
                        .ToArray();
                var result = Unwrap(() => method.Invoke(target, arguments));
                if (interfaceMethod.ReturnType != typeof(void))
                {
                    invocation.ReturnValue = MethodBinding.ConvertArgument(result, interfaceMethod.ReturnType);
                }
            }

            private static MethodInfo FindRoute(Type modelType, MethodInfo interfaceMethod)
            {
                var types = interfaceMethod.GetParameters().Select(p => p.ParameterType).ToArray();
                var exact = modelType.GetMethod(interfaceMethod.Name, BindingFlags.Public | BindingFlags.Instance, null, types, null);
                if (exact != null)
                {
                    return exact;
                }

                // A model method serving an interface member of another name (Range's Item is declared as an Address indexer).
                var serving = modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                    m.GetCustomAttributes<ServesAttribute>().Any(a => a.Name == interfaceMethod.Name)
                    && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(types));
                if (serving != null)
                {
                    return serving;
                }

                var sameCount = modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == interfaceMethod.Name && m.GetParameters().Length == types.Length)
                    .ToList();
                if (sameCount.Count == 1)
                {
                    return sameCount[0];
                }

                // A method taking all the arguments as one params array (Union, Run).
                return modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == interfaceMethod.Name && IsParamArray(m));
            }

            private static bool IsParamArray(MethodInfo method)
            {
                var parameters = method.GetParameters();
                return parameters.Length == 1 && parameters[0].IsDefined(typeof(ParamArrayAttribute), false);
            }

            private static string DisplayName(MethodInfo method)
            {
                var name = method.Name;
                return name.StartsWith("get_", StringComparison.Ordinal) || name.StartsWith("set_", StringComparison.Ordinal)
                    ? name.Substring(4) + (name[0] == 's' ? " (set)" : string.Empty)
                    : name;
            }
        }

        /// <summary>Only the interfaces' members are intercepted; the model class's own members run as they are.</summary>
        private sealed class InterfaceMembersOnly : IProxyGenerationHook
        {
            public void MethodsInspected()
            {
            }

            public void NonProxyableMemberNotification(Type type, MemberInfo memberInfo)
            {
            }

            public bool ShouldInterceptMethod(Type type, MethodInfo methodInfo) => methodInfo.DeclaringType.IsInterface;

            public override bool Equals(object obj) => obj is InterfaceMembersOnly;

            public override int GetHashCode() => typeof(InterfaceMembersOnly).GetHashCode();
        }

        /// <summary>Marks a model method as the one serving an interface member of the name given.</summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        protected sealed class ServesAttribute : Attribute
        {
            public ServesAttribute(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        /// <summary>Binds late-bound operations to the model's members by name (see <see cref="GetMetaObject"/>).</summary>
        private sealed class LateBound : DynamicMetaObject
        {
            public LateBound(Expression expression, HostObject value)
                : base(expression, BindingRestrictions.Empty, value)
            {
            }

            private BindingRestrictions Restrictions => BindingRestrictions.GetTypeRestriction(Expression, LimitType);

            private Expression Self => Expression.Convert(Expression, typeof(HostObject));

            private static Expression Arguments(DynamicMetaObject[] args) =>
                Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a.Expression, typeof(object))));

            private DynamicMetaObject Call(string method, params Expression[] arguments) =>
                new DynamicMetaObject(
                    Expression.Call(Self, typeof(HostObject).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance), arguments),
                    Restrictions);

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder) =>
                Call(nameof(GetMember), Expression.Constant(binder.Name));

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value) =>
                Call(nameof(SetMember), Expression.Constant(binder.Name), Expression.Convert(value.Expression, typeof(object)));

            public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args) =>
                Call(nameof(InvokeMember), Expression.Constant(binder.Name), Arguments(args), Expression.Constant(binder.CallInfo.ArgumentNames.ToArray()));

            public override DynamicMetaObject BindGetIndex(GetIndexBinder binder, DynamicMetaObject[] indexes) =>
                Call(nameof(GetIndex), Arguments(indexes), Expression.Constant(binder.CallInfo.ArgumentNames.ToArray()));
        }

        /// <summary>The value behind a late-bound parameterized property read without its index.</summary>
        internal static object Unview(object value) => value is IndexedProperty view ? view.Value : value;

        /// <summary>
        /// A late-bound parameterized property (sheet.Range["A1"], range.Offset[1, 0], range.Address):
        /// indexed, it calls the property with the index; used as a value (converted, compared,
        /// passed on, printed), it is the property read without one, as COM's late binding reads it.
        /// </summary>
        private sealed class IndexedProperty : DynamicObject
        {
            private readonly HostObject _owner;
            private readonly string _getter;

            public IndexedProperty(HostObject owner, string getter)
            {
                _owner = owner;
                _getter = getter;
            }

            public object Value => _owner.InvokeByName(_getter, new object[0], new string[0]);

            public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
            {
                result = _owner.InvokeByName(_getter, indexes, binder.CallInfo.ArgumentNames.ToArray());
                return true;
            }

            public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
            {
                result = _owner.InvokeByName(_getter, args, binder.CallInfo.ArgumentNames.ToArray());
                return true;
            }

            public override bool TryConvert(ConvertBinder binder, out object result)
            {
                result = MethodBinding.ConvertArgument(Value, binder.Type);
                return result == null || binder.Type.IsInstanceOfType(result);
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = Value is HostObject host ? host.GetMember(binder.Name) : null;
                return result != null;
            }

            public override bool TrySetMember(SetMemberBinder binder, object value)
            {
                if (Value is HostObject host)
                {
                    host.SetMember(binder.Name, value);
                    return true;
                }

                return false;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = null;
                if (Value is HostObject host)
                {
                    result = host.InvokeMember(binder.Name, args, binder.CallInfo.ArgumentNames.ToArray());
                    return true;
                }

                return false;
            }

            public override bool TryBinaryOperation(BinaryOperationBinder binder, object arg, out object result)
            {
                switch (binder.Operation)
                {
                    case ExpressionType.Equal:
                        result = Equals(Value, Unview(arg));
                        return true;
                    case ExpressionType.NotEqual:
                        result = !Equals(Value, Unview(arg));
                        return true;
                    case ExpressionType.Add when Value is string text:
                        result = text + Unview(arg);
                        return true;
                    default:
                        result = null;
                        return false;
                }
            }

            public override string ToString() => Value?.ToString() ?? string.Empty;
        }
    }
}

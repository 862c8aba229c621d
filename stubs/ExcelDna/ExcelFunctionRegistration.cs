// Stand-in for Excel-DNA's ExcelFunctionRegistration, written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    /// <summary>
    /// A worksheet function on its way to registration: its attribute, one entry per parameter
    /// and the lambda that calls it. Processing steps change these in place.
    /// </summary>
    public class ExcelFunctionRegistration
    {
        /// <summary>
        /// Built from a public static method: the method's [ExcelFunction] (a new one if it has
        /// none), with Name defaulting to the method's name, and each parameter's [ExcelArgument]
        /// with Name defaulting to the parameter's name.
        /// </summary>
        public ExcelFunctionRegistration(MethodInfo methodInfo)
        {
            if (methodInfo == null) throw new ArgumentNullException(nameof(methodInfo));
            if (!methodInfo.IsStatic) throw new ArgumentException("Only static methods can be worksheet functions.", nameof(methodInfo));

            FunctionAttribute = methodInfo.GetCustomAttribute<ExcelFunctionAttribute>(inherit: false)
                                ?? new ExcelFunctionAttribute();
            if (string.IsNullOrEmpty(FunctionAttribute.Name))
            {
                FunctionAttribute.Name = methodInfo.Name;
            }

            var parameters = methodInfo.GetParameters();
            ParameterRegistrations = parameters
                .Select(p =>
                {
                    var attribute = p.GetCustomAttribute<ExcelArgumentAttribute>(inherit: false)
                                    ?? new ExcelArgumentAttribute();
                    if (string.IsNullOrEmpty(attribute.Name))
                    {
                        attribute.Name = p.Name;
                    }

                    return new ExcelParameterRegistration(attribute);
                })
                .ToList();

            var lambdaParameters = parameters.Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            FunctionLambda = Expression.Lambda(Expression.Call(methodInfo, lambdaParameters), methodInfo.Name, lambdaParameters);
        }

        public ExcelFunctionAttribute FunctionAttribute { get; }

        public List<ExcelParameterRegistration> ParameterRegistrations { get; }

        /// <summary>Calls the function; its parameters match <see cref="ParameterRegistrations"/>.</summary>
        public LambdaExpression FunctionLambda { get; set; }
    }
}

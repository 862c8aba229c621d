using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Moq;
using Moq.Language;
using Moq.Language.Flow;

namespace Talbevia.Reports.Core.Tests
{
    /// <summary>
    /// Shortcuts for the Moq set-ups and checks the tests repeat: a member that hands back a fresh
    /// mock (which the test then configures further), a getter whose value has to be cast, an
    /// enumerable mock, and Verify with Times.Once or Times.Never.
    /// The mocks these methods create are loose mocks of their own (new Mock&lt;T&gt;()), not the
    /// auto-mocker's shared ones.
    /// </summary>
    public static class MockExtensionsForTests
    {
        /// <summary>
        /// Makes the set-up method return the object of a new mock, and returns that mock.
        /// Generic order: the returned type first, then the mocked type.
        /// </summary>
        public static Mock<TResult> ReturnsMock<TResult, TMock>(this IReturns<TMock, TResult> setup)
            where TMock : class
            where TResult : class
        {
            var result = new Mock<TResult>();
            setup.Returns(result.Object);
            return result;
        }

        /// <summary>
        /// Makes the set-up getter return the object of a new mock, and returns that mock.
        /// </summary>
        public static Mock<TResult> ReturnsMock<TResult, TMock>(this IReturnsGetter<TMock, TResult> setup)
            where TMock : class
            where TResult : class
        {
            var result = new Mock<TResult>();
            setup.Returns(result.Object);
            return result;
        }

        /// <summary>
        /// As <see cref="ReturnsMock{TResult,TMock}(IReturns{TMock,TResult})"/>, for a member declared
        /// as possibly returning null: the test still gets a mock to configure.
        /// </summary>
        public static Mock<TResult> ReturnsNullableMock<TResult, TMock>(this IReturns<TMock, TResult> setup)
            where TMock : class
            where TResult : class
            => setup.ReturnsMock();

        /// <summary>
        /// Makes the set-up asynchronous method complete with the object of a new mock, and returns
        /// that mock.
        /// </summary>
        public static Mock<TResult> ReturnsMockAsync<TResult, TMock>(this IReturns<TMock, Task<TResult>> setup)
            where TMock : class
            where TResult : class
        {
            var result = new Mock<TResult>();
            setup.Returns(() => Task.FromResult(result.Object));
            return result;
        }

        /// <summary>
        /// Makes the getter return the object of a new mock, and returns that mock.
        /// Generic order: the property type first, then the mocked type.
        /// </summary>
        public static Mock<TResult> GetterReturnsMock<TResult, TMock>(this Mock<TMock> mock, Expression<Func<TMock, TResult>> getter)
            where TMock : class
            where TResult : class
        {
            var result = new Mock<TResult>();
            mock.Setup(getter).Returns(result.Object);
            return result;
        }

        /// <summary>
        /// Starts a set-up of a getter whose declared type (object or dynamic, as interop declares
        /// Parent or an indexer) is not the type the test wants to mock:
        /// <c>mock.GetterReturns().CastedMock&lt;Workbook&gt;(x =&gt; x.Parent)</c>.
        /// </summary>
        public static GetterReturnsSetup<TMock> GetterReturns<TMock>(this Mock<TMock> mock)
            where TMock : class
            => new GetterReturnsSetup<TMock>(mock);

        /// <summary>
        /// Makes the enumerable mock enumerate the given items, through every parameterless
        /// GetEnumerator it has (IEnumerable's and any the interface declares itself, as COM
        /// collections do), with a new enumerator on each call. A Count property, when there is
        /// one, returns the number of items. A later call replaces the items.
        /// </summary>
        public static Mock<TMock> SetupEnumerable<TMock>(this Mock<TMock> mock, params object[] items)
            where TMock : class, IEnumerable
            => mock.SetupEnumerable((IEnumerable)items);

        /// <summary>
        /// As <see cref="SetupEnumerable{TMock}(Mock{TMock},object[])"/>; the sequence is copied at
        /// once.
        /// </summary>
        public static Mock<TMock> SetupEnumerable<TMock>(this Mock<TMock> mock, IEnumerable items)
            where TMock : class, IEnumerable
        {
            var snapshot = (items ?? Array.Empty<object>()).Cast<object>().ToArray();
            var type = typeof(TMock);
            var methods = new[] { type }.Concat(type.GetInterfaces())
                .SelectMany(t => t.GetMethods())
                .Where(m => m.Name == nameof(IEnumerable.GetEnumerator) && m.GetParameters().Length == 0)
                .Distinct();

            foreach (var method in methods)
            {
                var returnType = method.ReturnType;
                if (returnType == typeof(IEnumerator))
                {
                    SetupMethod<TMock, IEnumerator>(mock, method, () => snapshot.GetEnumerator());
                }
                else if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(IEnumerator<>))
                {
                    var itemType = returnType.GetGenericArguments()[0];
                    var setupTyped = typeof(MockExtensionsForTests)
                        .GetMethod(nameof(SetupTypedEnumerator), BindingFlags.NonPublic | BindingFlags.Static)
                        .MakeGenericMethod(typeof(TMock), itemType);
                    setupTyped.Invoke(null, new object[] { mock, method, snapshot });
                }
            }

            var count = type.GetProperty("Count", typeof(int));
            if (count != null && count.CanRead && count.GetIndexParameters().Length == 0)
                SetupMethod<TMock, int>(mock, count.GetGetMethod(), () => snapshot.Length);

            return mock;
        }

        /// <summary>mock.Verify(expression, Times.Once()).</summary>
        public static void VerifyOnce<TMock>(this Mock<TMock> mock, Expression<Action<TMock>> expression)
            where TMock : class
            => mock.Verify(expression, Times.Once());

        /// <summary>mock.Verify(expression, Times.Once()), for a member that returns a value.</summary>
        public static void VerifyOnce<TMock, TResult>(this Mock<TMock> mock, Expression<Func<TMock, TResult>> expression)
            where TMock : class
            => mock.Verify(expression, Times.Once());

        /// <summary>mock.Verify(expression, Times.Never()).</summary>
        public static void VerifyNever<TMock>(this Mock<TMock> mock, Expression<Action<TMock>> expression)
            where TMock : class
            => mock.Verify(expression, Times.Never());

        /// <summary>mock.Verify(expression, Times.Never()), for a member that returns a value.</summary>
        public static void VerifyNever<TMock, TResult>(this Mock<TMock> mock, Expression<Func<TMock, TResult>> expression)
            where TMock : class
            => mock.Verify(expression, Times.Never());

        /// <summary>
        /// Checks that the call has not happened before the action runs, runs the action, and
        /// checks that the call then happened exactly once.
        /// </summary>
        public static void VerifyOnceAfterAction<TMock>(this Mock<TMock> mock, Expression<Action<TMock>> expression, Action action)
            where TMock : class
        {
            mock.Verify(expression, Times.Never());
            action();
            mock.Verify(expression, Times.Once());
        }

        /// <summary>
        /// As <see cref="VerifyOnceAfterAction{TMock}(Mock{TMock},Expression{Action{TMock}},Action)"/>,
        /// for a member that returns a value.
        /// </summary>
        public static void VerifyOnceAfterAction<TMock, TResult>(this Mock<TMock> mock, Expression<Func<TMock, TResult>> expression, Action action)
            where TMock : class
        {
            mock.Verify(expression, Times.Never());
            action();
            mock.Verify(expression, Times.Once());
        }

        private static void SetupTypedEnumerator<TMock, TItem>(Mock<TMock> mock, MethodInfo method, object[] snapshot)
            where TMock : class
            => SetupMethod<TMock, IEnumerator<TItem>>(mock, method, () => snapshot.Cast<TItem>().GetEnumerator());

        /// <summary>Sets up a parameterless method or getter, found by reflection, with a value factory.</summary>
        private static void SetupMethod<TMock, TResult>(Mock<TMock> mock, MethodInfo method, Func<TResult> valueFunction)
            where TMock : class
        {
            var parameter = Expression.Parameter(typeof(TMock), "x");
            var property = method.IsSpecialName && method.Name.StartsWith("get_", StringComparison.Ordinal)
                ? method.DeclaringType.GetProperty(method.Name.Substring(4), method.ReturnType, Type.EmptyTypes)
                : null;
            Expression body = property != null
                ? Expression.Property(parameter, property)
                : Expression.Call(parameter, method);
            var lambda = Expression.Lambda<Func<TMock, TResult>>(body, parameter);
            mock.Setup(lambda).Returns(valueFunction);
        }
    }

    /// <summary>
    /// The second half of <see cref="MockExtensionsForTests.GetterReturns{TMock}"/>: names the type
    /// to mock, so that the mocked type can still be inferred.
    /// </summary>
    public sealed class GetterReturnsSetup<TMock>
        where TMock : class
    {
        private readonly Mock<TMock> _mock;

        public GetterReturnsSetup(Mock<TMock> mock)
        {
            _mock = mock;
        }

        /// <summary>
        /// Makes the getter (a property or an indexer with its arguments) return the object of a
        /// new mock of <typeparamref name="TCast"/>, and returns that mock.
        /// </summary>
        public Mock<TCast> CastedMock<TCast>(Expression<Func<TMock, object>> getter)
            where TCast : class
        {
            var result = new Mock<TCast>();

            // A getter of a type other than object reaches here wrapped in a conversion to object;
            // Moq is given the getter with its own type instead.
            var body = getter.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
                body = ((UnaryExpression)body).Operand;

            var setupTyped = typeof(GetterReturnsSetup<TMock>)
                .GetMethod(nameof(SetupTyped), BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(body.Type);
            setupTyped.Invoke(this, new object[] { body, getter.Parameters[0], result.Object });

            return result;
        }

        private void SetupTyped<TResult>(Expression body, ParameterExpression parameter, object value)
        {
            var lambda = Expression.Lambda<Func<TMock, TResult>>(body, parameter);
            _mock.Setup(lambda).Returns((TResult)value);
        }
    }
}

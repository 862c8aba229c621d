using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Functions.Common
{
    public class CoerceExcelParameterValueToBooleanService : ICoerceExcelParameterValueToBoolean
    {
        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly ITryCoerceToBoolean _tryCoerceToBoolean;

        public CoerceExcelParameterValueToBooleanService(IIsArgumentMissing isArgumentMissing, ITryCoerceToBoolean tryCoerceToBoolean)
        {
            _isArgumentMissing = isArgumentMissing;
            _tryCoerceToBoolean = tryCoerceToBoolean;
        }

        /// <summary>
        /// A value that is neither missing nor readable as a boolean fails naming the argument.
        /// </summary>
        public IFunctionArgument<bool> CoerceToBooleanWithDefault<TSource>(IFunctionArgument<TSource> parameter, bool defaultIfMissing)
        {
            if (_isArgumentMissing.IsMissing(parameter))
                return FunctionArgument.Create(defaultIfMissing, parameter.Name);

            var value = _tryCoerceToBoolean.TryCoerce(parameter.Value)
                        ?? throw new TalbeviaFunctionArgumentException(parameter.Name,
                            string.Format(Resources.InvalidValueP0ForParameterP1MustBeBoolean, parameter.Value, parameter.Name));

            return FunctionArgument.Create(value, parameter.Name);
        }
    }
}

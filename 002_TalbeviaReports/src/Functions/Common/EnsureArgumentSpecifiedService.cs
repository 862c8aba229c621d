namespace Talbevia.Reports.Functions.Common
{
    public class EnsureArgumentSpecifiedService : IEnsureArgumentSpecified
    {
        private readonly IIsArgumentMissing _isArgumentMissing;

        public EnsureArgumentSpecifiedService(IIsArgumentMissing isArgumentMissing)
        {
            _isArgumentMissing = isArgumentMissing;
        }

        public void EnsureSpecified<TValue>(IFunctionArgument<TValue> value)
        {
            if (_isArgumentMissing.IsMissing(value))
                throw new MissingRequiredFunctionArgumentException(value.Name);
        }
    }
}

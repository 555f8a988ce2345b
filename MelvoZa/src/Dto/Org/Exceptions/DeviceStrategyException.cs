namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The device strategy refuses the client's device; errorCode is the code the sign-in answers.
    /// </summary>
    public class DeviceStrategyException : OrganizationException
    {
        public int errorCode;

        public DeviceStrategyException(int errorCode) : base("ex_deviceStrategy", "The device may not sign in.")
        {
            this.errorCode = errorCode;
        }
    }
}

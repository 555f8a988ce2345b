using System;

namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// A failure of the organisation services. Its message is the string resource named ResourceName when a
    /// StringResouceProvider is set, else the default (English) message.
    /// </summary>
    public class OrganizationException : Exception
    {
        private readonly string defaultMessage;

        public OrganizationException(string message) : this(message, message)
        {
        }

        public OrganizationException(string resourceName, string defaultMessage)
        {
            ResourceName = resourceName;
            this.defaultMessage = defaultMessage;
        }

        /// <summary>
        /// The name of the string resource that says what went wrong.
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// The resources of the caller's language.
        /// </summary>
        public IStringResouceProvider StringResouceProvider { get; set; }

        public override string Message
        {
            get
            {
                return StringResouceProvider != null ? StringResouceProvider.GetString(ResourceName) : defaultMessage;
            }
        }
    }
}

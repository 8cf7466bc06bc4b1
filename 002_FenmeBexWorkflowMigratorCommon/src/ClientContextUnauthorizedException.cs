namespace FenmeBex.WorkflowMigrator.Common
{
    using System;

    /// <summary>
    /// The site refused the sign-in. IsCookiesRequired is true where the site takes only a browser
    /// (claims) sign-in, false where a user name and password may do.
    /// </summary>
    public class ClientContextUnauthorizedException : Exception
    {
        public ClientContextUnauthorizedException(string message, bool isCookiesRequired, Exception innerException)
            : base(message, innerException)
        {
            IsCookiesRequired = isCookiesRequired;
        }

        public bool IsCookiesRequired { get; private set; }
    }
}

using System;

namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// A one-click action token: a stored token string that lets a user run one action on one
    /// end point until it expires.
    /// </summary>
    public class OcaAuthenticationToken : AuthenticationToken
    {
        public OcaAuthenticationToken(DateTime validTo, string tokenString, string endPoint, string action, int userId, bool active)
        {
            ValidTo = validTo;
            TokenString = tokenString;
            EndPoint = endPoint;
            Action = action;
            UserId = userId;
            Active = active;
        }

        public DateTime ValidTo { get; private set; }

        public string TokenString { get; private set; }

        public string EndPoint { get; private set; }

        public string Action { get; private set; }

        public int UserId { get; private set; }

        public bool Active { get; private set; }
    }
}

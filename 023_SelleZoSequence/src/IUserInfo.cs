/*
 * A read-only view of a user's identity, contact details, locale settings and role flags.
 */
using System;
using System.Globalization;

namespace SelleZo.Sequence
{
    /// <summary>
    /// What the engine knows of a user (implemented by <see cref="SelleZo.Sequence.Obs.User"/>).
    /// </summary>
    public interface IUserInfo
    {
        /// <summary>
        /// ExpressionUserRecipient and ProcessRoleRecipient treat an id of 0 as no user and skip
        /// it.
        /// </summary>
        int UserId { get; }

        string UserName { get; }

        string Domain { get; }

        string DisplayName { get; }

        string FirstName { get; }

        string LastName { get; }

        string Email { get; }

        string DateFormat { get; }

        bool IsActive { get; }

        Guid CalendarId { get; }

        CultureInfo Culture { get; }

        TimeZoneInfo TimeZone { get; }

        bool Ltr { get; }

        bool IsAdministrator { get; }

        bool IsDeveloper { get; }
    }
}

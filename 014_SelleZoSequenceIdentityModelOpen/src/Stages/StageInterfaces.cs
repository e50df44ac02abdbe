using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    /// <summary>
    /// Tells us which mode we want to use when redirecting the user to a given departure.
    /// </summary>
    public enum eRedirectionMode
    {
        /// <summary>
        /// No redirect mode - used for RedirectToApplication errors
        /// </summary>
        None,
        /// <summary>
        /// These values choose the page the user is sent to after a handling error.
        /// </summary>
        AccessDeniedPage,
        SpeakToAdministratorPage,
        OriginalUrl
    }
    internal interface IRedirectState
    {
        /// <summary>
        /// Whether and how we should redirect user.
        /// </summary>
        eRedirectionMode RedirectionMode { get; }
    }
    internal interface IErrorState
    {
        /// <summary>
        /// The error message that is meant for the User as it's safe to divulge and can lightly hint user to possible fix.
        /// </summary>
        string UserMessage { get; }
        /// <summary>
        /// The error message that is not safe to show to the User - it can contain confidential or traceable information, but
        /// can be written to the log to be reference in reporting bugs and errors.
        /// </summary>
        string SystemMessage { get; }
        /// <summary>
        /// A guid in case we find the system message exposed in a high-traffic user environment and can't search the log easily enough.
        /// </summary>
        Guid InternalErrorGuid { get; }
    }
    internal interface IStageFactory
    {
        /// <summary>
        /// Maps a stage name, taken from the URL, to a stage instance.
        /// </summary>
        IStage CreateStage(string name);
        /// <summary>
        /// The reverse mapping: gives the URL segment that selects a given stage type.
        /// </summary>
        string GetUrlPartThatIdentifiesStage(Type stage);
    }
    internal interface IStage
    {
        /// <summary>
        /// Handles the request in the given handling context.
        /// </summary>
        void HandleStage(HandlingContext handlingContext);
    }
}

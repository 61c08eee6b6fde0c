/*
 * Wraps a list of DLL_Track in an Action tagged with ActionCode.AddToSollavanCart and keeps the
 * list in the inherited Data property. ActionTrackingHelper serializes and deserializes that
 * property as List<DLL_Track>.
 */
using APICommon.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    /// <summary>
    /// Tracks added to the Sollavan cart, stored as a list of tracks.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(List<DLL_Track>))]
    public class ActionAddToSollavanCart : Action
    {
        /// <summary>
        /// This constructor does not pass ActionCode.AddToSollavanCart to the base. XmlSerializer
        /// needs a public parameterless constructor to rebuild the object.
        /// </summary>
        public ActionAddToSollavanCart() { }
        public ActionAddToSollavanCart(List<DLL_Track> tracks)
            : base(ActionCode.AddToSollavanCart)
        {
            Data = tracks;
        }

        /// <summary>
        /// Rebuilds a stored action with its existing ID, date and status.
        /// </summary>
        public ActionAddToSollavanCart(long id, DateTime date, ActionStatus status, List<DLL_Track> tracks)
            : base(ActionCode.AddToSollavanCart)
        {
            ID = id;
            Date = date;
            Status = status;
            Data = tracks;
        }
    }
}

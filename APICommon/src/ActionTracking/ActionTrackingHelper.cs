/*
 * Converts action payloads to and from their database form. Writing serializes the payload to XML
 * according to the action code and, if requested, zips the string. Reading reverses this: it
 * unzips a byte array and then deserializes to the type the code implies. Both directions must use
 * the same useCompression value, and only codes AddToShortlist through CustomEvent are handled.
 */
using APICommon.Common;
using APICommon.InAppMessaging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace APICommon.ActionTracking
{
    public static class ActionTrackingHelper
    {
        /// <summary>
        /// This is a const, so its value is compiled into any caller that passes it as
        /// useCompression.
        /// </summary>
        public const bool UseCompressionForActionTrackingData = true;

        /// <summary>
        /// Returns the payload as object, so callers cast by code; for example, AddToStoreCart
        /// yields an AddToStoreCartData.
        /// </summary>
        public static object CastDbActionDataToAction(ActionCode actionCode, object data, bool useCompression)
        {
            if (useCompression)
            {
                // Compressed data must be a byte[], otherwise this cast throws
                // InvalidCastException.
                data = CompressionHelper.Unzip((byte[])data);
            }

            switch (actionCode)
            {
                case ActionCode.AddToShortlist:
                    return SerializerHelper.DeserializeFromXml<DLL_Track>(data.ToString());
                case ActionCode.AddToSollavanCart:
                    return SerializerHelper.DeserializeFromXml<List<DLL_Track>>(data.ToString());
                case ActionCode.AddToStoreCart:
                    return SerializerHelper.DeserializeFromXml<AddToStoreCartData>(data.ToString());
                case ActionCode.InAppMessageRead:
                    return SerializerHelper.DeserializeFromXml<InAppMessage>(data.ToString());
                case ActionCode.CustomEvent:
                    // This matches the name string that ActionCustomEvent stores in Data.
                    return SerializerHelper.DeserializeFromXml<string>(data.ToString());
                default:
                    // Codes 5 to 24 (every Sync code and those after them) reach this branch and
                    // throw.
                    throw new Exception("Invalid ActionCode [" + actionCode.ToString() + "] getting RemoteActions");
            }
        }

        /// <summary>
        /// Performs no code check, so the caller must pick the T that matches how the data was
        /// written.
        /// </summary>
        public static T CastDbDataToClass<T>(object data, bool useCompression)
        {
            if (useCompression)
            {
                data = CompressionHelper.Unzip((byte[])data);
            }

            return SerializerHelper.DeserializeFromXml<T>(data.ToString());
        }

        /// <summary>
        /// Serializes first and compresses second; CastDbActionDataToAction undoes the steps in
        /// reverse order.
        /// </summary>
        public static SqlParameter GenerateActionDataSqlParameter(string parameterName, ActionCode actionCode, object actionData, bool useCompression)
        {
            switch (actionCode)
            {
                case ActionCode.AddToShortlist:
                    // Each cast throws if actionData does not match the code's type, for example a
                    // single DLL_Track passed with AddToSollavanCart.
                    actionData = SerializerHelper.SerializeToXml((DLL_Track)actionData);
                    break;
                case ActionCode.AddToSollavanCart:
                    actionData = SerializerHelper.SerializeToXml((List<DLL_Track>)actionData);
                    break;
                case ActionCode.AddToStoreCart:
                    actionData = SerializerHelper.SerializeToXml((AddToStoreCartData)actionData);
                    break;
                case ActionCode.InAppMessageRead:
                    actionData = SerializerHelper.SerializeToXml((InAppMessage)actionData);
                    break;
                case ActionCode.CustomEvent:
                    actionData = SerializerHelper.SerializeToXml((string)actionData);
                    break;
                default:
                    throw new Exception("Invalid ActionCode [" + actionCode.ToString() + "] while creating action data parameter");
            }

            if (useCompression)
            {
                // Relies on actionData now holding the XML string produced by the switch.
                actionData = CompressionHelper.Zip((string)actionData);
            }

            // SqlParameter infers the database type from the value, which is either the XML string
            // or the zipped result.
            return new SqlParameter(parameterName, actionData);
        }
    }
}

/*
 * Builds the result of a finished payment from one of three sources: a pending payment record, a
 * list of key/value response parameters, or an error message. Response parameters are copied onto
 * this object's own properties by reflection, matching each key to a property name. Each
 * construction path starts with is_navigation_error and retry set to false.
 */
using RennoNo.model;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RennoNo
{
    public sealed partial class PaymentCompletedArgs
    {
        /// <summary>
        /// Scans only properties declared on the runtime type itself and compares names exactly and
        /// case-sensitively; returns null when no property has that name.
        /// </summary>
        private System.Reflection.PropertyInfo GetField(string key)
        {
            var allProperties = this.GetType().GetTypeInfo().DeclaredProperties;
            foreach (var property in allProperties)
            {
                if (property.Name == key)
                    return property;
            }
            return null;
        }
        public PaymentCompletedArgs([In] PendingPayment2 pending)
        {
            is_navigation_error = false;
            retry = false;
            if (pending.notify != null)
            {
                InitializeProperties(pending.notify);
            }
            // These three are assigned after the notify parameters are applied, so they override
            // any notify entries with the same key.
            public_id = pending.public_id;
            status = pending.status;
            product_id = pending.product_id;
        }

        private void InitializeProperties(IList<ResponseParameter> props)
        {
            System.Reflection.PropertyInfo property;
            foreach(var param in props)
            {
                property = GetField(param.key);
                if (property != null)
                {   // if the property exists in our Class Wrapper
                    // A bool property becomes true only for the exact string "true"; "True" or "1"
                    // give false. Properties of any other type are skipped.
                    if (property.PropertyType == typeof(bool))
                    {
                        property.SetValue(this, param.value == "true");
                    }
                    else if (property.PropertyType == typeof(string))
                    {
                        property.SetValue(this, param.value);
                    }
                }
            }
        }

        public PaymentCompletedArgs([In] string public_id, [In] string status)
        {
            this.public_id = public_id;
            this.status = status;
            is_navigation_error = false;
            retry = false;

        }
        public static PaymentCompletedArgs FromParams([In] IList<ResponseParameter> props, [In] string publicID)
        {
            var result = new PaymentCompletedArgs(publicID, "");
            result.InitializeProperties(props);
            // public_id is set again after the parameters are applied, so a "public_id" key in
            // props cannot replace publicID. status stays "" unless props carry a "status" key.
            result.public_id = publicID;
            return result;
        }
        public static PaymentCompletedArgs FromError([In] string message, [In] bool isNavigationError)
        {
            // An error result has an empty public id and the cancelled status.
            var result = new PaymentCompletedArgs("", PaymentStatuses.cancelled);
            result.is_navigation_error = isNavigationError;
            result.error_message = message;
            return result;
        }
    }
}

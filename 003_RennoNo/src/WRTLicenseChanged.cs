/*
 * Forwards license-change notifications from the Windows Store
 * CurrentApp.LicenseInformation.LicenseChanged event to handlers registered here. Add wraps each
 * handler in a store-typed delegate, gets a token from the token table, subscribes the wrapper and
 * records all three in mHandlers. Remove by token undoes these steps, and Remove by handler looks
 * up the token first. Invoke calls the recorded handlers directly.
 */
namespace RennoNo
{
    using WinRT;
    using Windows.ApplicationModel.Store;

    class WRTLicenseChanged
    {
        private EventRegistrationTokenTable<LicenseChangedEventHandler> mTokenTable;

		public EventRegistrationToken Add(LicenseChangedEventHandler value)
		{
            // A handler that is already registered is not subscribed again and gets a default
            // token back.
            foreach (var h in mHandlers)
            {
				if (h.Handler == value)
                    return default(EventRegistrationToken);
            }

			var table = (mTokenTable ??= new EventRegistrationTokenTable<LicenseChangedEventHandler>());

			var data = new HandlerData();
			data.Handler = value;
			// The wrapper is stored so that Remove can unsubscribe the same delegate instance that
			// was added.
			data.WASHandler = new Windows.ApplicationModel.Store.LicenseChangedEventHandler(() => { value(); });
			data.Token = table.AddEventHandler(value);

            CurrentApp.LicenseInformation.LicenseChanged += data.WASHandler;

            mHandlers.Add(data);

			return data.Token;
		}

		public void Remove(EventRegistrationToken value)
		{
			int itemCount = mHandlers.Count;

			for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
			{
				var data = mHandlers[itemIndex];

				if (data.Token == value)
				{
					var table = (mTokenTable ??= new EventRegistrationTokenTable<LicenseChangedEventHandler>());
					table.RemoveEventHandler(value, out _);

                    CurrentApp.LicenseInformation.LicenseChanged -= data.WASHandler;

                    mHandlers.RemoveAt(itemIndex);

					break;
				}
			}
		}

		public void Remove(LicenseChangedEventHandler value)
		{
			foreach (var data in mHandlers)
			{
				if (data.Handler == value)
				{
					// Remove(token) changes mHandlers while this foreach is running, so the break
					// has to follow at once or the next step of the enumeration would fail.
					Remove(data.Token);
					break;
				}
			}
		}



		public void Invoke()
		{
			var table = (mTokenTable ??= new EventRegistrationTokenTable<LicenseChangedEventHandler>());
            // Iterating over a ToArray snapshot lets a handler add or remove handlers while Invoke
            // runs.
            foreach (var h in mHandlers.ToArray())
                h.Handler();

        }

    	private struct HandlerData
    	{
    		public EventRegistrationToken Token;
    		public LicenseChangedEventHandler Handler;
            public Windows.ApplicationModel.Store.LicenseChangedEventHandler WASHandler;
    	}

		private System.Collections.Generic.List<HandlerData> mHandlers = new System.Collections.Generic.List<HandlerData>();
    }

}

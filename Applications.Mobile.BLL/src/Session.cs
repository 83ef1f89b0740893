using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.InAppBilling;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Net.Http;

namespace Applications.Mobile.BLL
{
    /// <summary>
    /// Represents a session
    /// </summary>
    public class Session
    {
        /// <summary>
        /// The key that holds the installation key
        /// </summary>
        const string INSTALL_KEY = "IK";

        /// <summary>
        /// This key indicates the first time the application was installed.
        /// It never gets removed from here
        /// </summary>
        const string FIRST_TIME = "FT";
        
        /// <summary>
        /// The key for referer string
        /// </summary>
        const string REFERER = "R";

        /// <summary>
        /// The api url; APP_API_URL points it elsewhere
        /// </summary>
        public static string API_URL => System.Environment.GetEnvironmentVariable("APP_API_URL") ?? "https://www.service.example";

        /// <summary>
        /// The current instance
        /// </summary>
        public static Session Instance
        {
            get
            {
                // The lock makes concurrent first reads create only one Session.
                lock( locker )
                {
                    if ( instance == null )
                        instance = new Session();

                    return instance;
                }
            }
        }
        private static Session instance = null;
        private static object locker = new object();

        /// <summary>
        /// Gets if there is a key or not
        /// </summary>
        public bool HasKey
        {
            get
            {
                return Application.Current.Properties.ContainsKey( INSTALL_KEY ) ;
            }
        }

        /// <summary>
        /// Gets if this is the first time the user as installed and used the application
        /// </summary>
        public bool FirstTime
        {
            get
            {
                //If the user already is registered, it cant be the first time
                if ( Application.Current.Properties.ContainsKey( INSTALL_KEY ) )
                    return false;

                //If we have already executed this once, its no longer the first time
                if ( Application.Current.Properties.ContainsKey( FIRST_TIME ) )
                    return false;

                // Reading this property records the flag, so it returns true at most once. The
                // getter does not save; the flag is persisted by the next SavePropertiesAsync
                // call.
                Application.Current.Properties.Add( FIRST_TIME, true );
                return true;
            }
        }

        /// <summary>
        /// Gets a value that represents the installation key
        /// </summary>
        public UserDescriptor Key
        {
            get
            {
                //Extract the value from the properties
                var value = Application.Current.Properties[ INSTALL_KEY ] as string;
                if ( value == null )
                    return null;

                return JsonConvert.DeserializeObject<UserDescriptor>(value);
            }
            private set
            {
                // Add throws if INSTALL_KEY already exists, so Register clears the old entry with
                // Unregister before setting this.
                Application.Current.Properties.Add( INSTALL_KEY, JsonConvert.SerializeObject(value) );
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Holds the referer string, this is used to decide which plan to show
        /// </summary>
        public string Referer
        {
            get
            {
                if ( !Application.Current.Properties.ContainsKey( REFERER ) )
                    return null; //Not available

                return Application.Current.Properties[ REFERER ] as string;
            }
            set
            {
                // The old value is removed first because Add throws on a duplicate key.
                if ( Application.Current.Properties.ContainsKey( REFERER ) )
                    Application.Current.Properties.Remove( REFERER );
                
                Application.Current.Properties.Add( REFERER, value );
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        Session()
        {

        }

        /// <summary>
        /// Registers the key
        /// </summary>
        public void Register( UserDescriptor key )
        {
            // A null key leaves the stored identity as it is. A key with an empty UserId still
            // removes the old identity and stores nothing.
            if ( key == null )
                return;

            //Unregister the old key
            Unregister( false );

            //Do not save an invalid key
            if ( key.UserId == Guid.Empty )
                return;

            //Save the new key
            Session.Instance.Key = key;

            //Save the properties
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Unregisters the key
        /// </summary>
        public void Unregister( bool save = true )
        {
            if ( !HasKey )
                return;

            Application.Current.Properties.Remove( INSTALL_KEY );

            // Passing false lets the caller do its own single save afterwards, as Register does.
            if ( save )
                Application.Current.SavePropertiesAsync();
        }
        
        /// <summary>
        /// Reports the first time that the user is using the app
        /// </summary>
        async void ReportFirstTime()
        {
        }

        /// <summary>
        /// Called when the app starts
        /// </summary>
        public async void Start()
        {
            // Reading FirstTime here also marks the first launch as seen.
            if ( this.FirstTime )
                ReportFirstTime();

            UserDescriptor descriptor;
            if ( Instance.HasKey )
            {
                Guid uuid;
                // The stored value may be a bare Guid string or a serialized UserDescriptor. A
                // bare Guid gives a descriptor holding only UserId.
                if ( Guid.TryParse( Application.Current.Properties[ INSTALL_KEY ] as string, out uuid ))
                {
                    descriptor = new UserDescriptor()
                    {
                        UserId = uuid,
                    };
                }
                else
                {
                    descriptor = Key;
                }

                try
                {
                    using (var wc = new HttpClient(new NativeMessageHandler()))
                    {
                        // GetStringAsync throws on a non-success status, so that case goes to the
                        // catch below.
                        var response = await wc.GetStringAsync( $"{API_URL}/login/mobile/{descriptor.UserId}");

                        var result = JsonConvert.DeserializeObject<Response<string>>( response );
                        // The service rejected the identity, so it is dropped from the device.
                        if ( result.Type == ResultType.Error )
                        {
                            descriptor = null;
                            Unregister();
                            return;
                        }

                        //Read the new descriptor
                        descriptor = JsonConvert.DeserializeObject<UserDescriptor>( result.Value );
                    }
                }
                catch(Exception)
                {
                    // Any failure, including a network error, also drops the stored identity.
                    descriptor = null;
                    Unregister();
                    return;
                }
                finally
                {
                    // This runs on every path inside the HasKey branch, including the early
                    // returns. A null descriptor tells listeners the check failed. Nothing is sent
                    // when no key is stored.
                    MessagingCenter.Send<object, UserDescriptor>(Application.Current, Instruction.ExternalBrowserReturn, descriptor );
                }
            }
        }
    }
}

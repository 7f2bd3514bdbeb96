namespace Components.Base.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Components.Base.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Allowed characters.
        /// </summary>
        public static string Allowed_Characters {
            get { return ResourceManager.GetString("Allowed_Characters", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel the edition?.
        /// </summary>
        public static string Cancel_Edition {
            get { return ResourceManager.GetString("Cancel_Edition", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Any character except.
        /// </summary>
        public static string Except_Characters {
            get { return ResourceManager.GetString("Except_Characters", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid Dataset.
        /// </summary>
        public static string Invalid_Dataset {
            get { return ResourceManager.GetString("Invalid_Dataset", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid Parameter.
        /// </summary>
        public static string Invalid_Parameter {
            get { return ResourceManager.GetString("Invalid_Parameter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No dataset available.
        /// </summary>
        public static string No_dataset_available {
            get { return ResourceManager.GetString("No_dataset_available", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove this item?.
        /// </summary>
        public static string Remove_this_item {
            get { return ResourceManager.GetString("Remove_this_item", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to User Label.
        /// </summary>
        public static string User_Label {
            get { return ResourceManager.GetString("User_Label", resourceCulture); }
        }
    }
}

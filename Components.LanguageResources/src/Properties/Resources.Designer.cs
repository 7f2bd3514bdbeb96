namespace Components.LanguageResources.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Components.LanguageResources.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to All rights reserved.
        /// </summary>
        public static string All_rights_reserved {
            get { return ResourceManager.GetString("All_rights_reserved", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary.
        /// </summary>
        public static string Binary {
            get { return ResourceManager.GetString("Binary", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary Input.
        /// </summary>
        public static string Binary_Input {
            get { return ResourceManager.GetString("Binary_Input", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary Inputs.
        /// </summary>
        public static string Binary_Inputs {
            get { return ResourceManager.GetString("Binary_Inputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary Output.
        /// </summary>
        public static string Binary_Output {
            get { return ResourceManager.GetString("Binary_Output", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Binary Outputs.
        /// </summary>
        public static string Binary_Outputs {
            get { return ResourceManager.GetString("Binary_Outputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Board.
        /// </summary>
        public static string Board {
            get { return ResourceManager.GetString("Board", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel the edition?.
        /// </summary>
        public static string Cancel_Edition {
            get { return ResourceManager.GetString("Cancel_Edition", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continuing this action, datasets and control blocks linked will be updated or removed..
        /// </summary>
        public static string Continuing_this_action_datasets_and_control_blocks_linked_will_be_updated_or_removed {
            get { return ResourceManager.GetString("Continuing_this_action_datasets_and_control_blocks_linked_will_be_updated_or_removed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debounce Time.
        /// </summary>
        public static string Debounce_Time {
            get { return ResourceManager.GetString("Debounce_Time", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dropoff Time.
        /// </summary>
        public static string Dropoff_Time {
            get { return ResourceManager.GetString("Dropoff_Time", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable.
        /// </summary>
        public static string Enable {
            get { return ResourceManager.GetString("Enable", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable all inputs and apply a global debounce time for all inputs.
        /// </summary>
        public static string Enable_all_inputs_and_apply_a_global_debounce_time_for_all_inputs {
            get { return ResourceManager.GetString("Enable_all_inputs_and_apply_a_global_debounce_time_for_all_inputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable all inputs and apply a global dropoff time for all inputs.
        /// </summary>
        public static string Enable_all_inputs_and_apply_a_global_dropoff_time_for_all_inputs {
            get { return ResourceManager.GetString("Enable_all_inputs_and_apply_a_global_dropoff_time_for_all_inputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable all inputs and apply a global pickup time for all inputs.
        /// </summary>
        public static string Enable_all_inputs_and_apply_a_global_pickup_time_for_all_inputs {
            get { return ResourceManager.GetString("Enable_all_inputs_and_apply_a_global_pickup_time_for_all_inputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string Enabled {
            get { return ResourceManager.GetString("Enabled", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to GOOSE Inputs.
        /// </summary>
        public static string GOOSE_Inputs {
            get { return ResourceManager.GetString("GOOSE_Inputs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid Parameter.
        /// </summary>
        public static string Invalid_Parameter {
            get { return ResourceManager.GetString("Invalid_Parameter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pickup Time.
        /// </summary>
        public static string Pickup_Time {
            get { return ResourceManager.GetString("Pickup_Time", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to There is data without reference in datasets..
        /// </summary>
        public static string There_is_data_without_reference_in_datasets {
            get { return ResourceManager.GetString("There_is_data_without_reference_in_datasets", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to update datasets..
        /// </summary>
        public static string Unable_to_update_datasets {
            get { return ResourceManager.GetString("Unable_to_update_datasets", resourceCulture); }
        }
    }
}

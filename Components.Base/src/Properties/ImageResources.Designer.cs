namespace Components.Base.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up images (PNG bytes).
    /// </summary>
    public class ImageResources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal ImageResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Components.Base.Properties.ImageResources", typeof(ImageResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up the image formA.
        /// </summary>
        public static byte[] formA {
            get { return (byte[])ResourceManager.GetObject("formA"); }
        }

        /// <summary>
        ///   Looks up the image formB.
        /// </summary>
        public static byte[] formB {
            get { return (byte[])ResourceManager.GetObject("formB"); }
        }

        /// <summary>
        ///   Looks up the image formC.
        /// </summary>
        public static byte[] formC {
            get { return (byte[])ResourceManager.GetObject("formC"); }
        }
    }
}

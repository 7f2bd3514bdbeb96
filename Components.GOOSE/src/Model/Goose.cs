using System.Collections.Generic;
using System.Linq;
using Components.GOOSE.Objects;
using Components.IEC61850.Util;
using IEC61850.SCL;

namespace Components.GOOSE.Model
{
    /// <summary>
    /// The GOOSE inputs of the device (the Ind data objects of its GGIO_GOOSE node, in the CTRL
    /// device, else in the DIG device) and the data they receive. In the SCL each subscription is an
    /// ExtRef in the Inputs of that node; the external references hold the same subscriptions for
    /// the device.
    /// </summary>
    public class Goose
    {
        private const string GOOSE_LN_TYPE = "GGIO_GOOSE";
        private const string QUALITY = "q";

        private readonly tLDevice ctrlDevice;
        private readonly tLDevice digDevice;
        private readonly ExternalReference externalReference;
        private readonly bool useExternalReference;
        private readonly bool withQuality;

        /// <summary>
        /// Name of the subscribing IED (the merging unit).
        /// </summary>
        public string IEDName { get; private set; }

        /// <summary>
        /// With useExternalReference the subscriptions are read from externalReference, else from
        /// the ExtRefs of the SCL; withQuality also gives each input the data of its quality.
        /// </summary>
        public Goose(tLDevice ctrlDevice, tLDevice digDevice, ExternalReference externalReference, string iedName, bool useExternalReference, bool withQuality)
        {
            this.ctrlDevice = ctrlDevice;
            this.digDevice = digDevice;
            this.externalReference = externalReference;
            this.IEDName = iedName;
            this.useExternalReference = useExternalReference;
            this.withQuality = withQuality;
        }

        /// <summary>
        /// One object per GOOSE input, in the order of the node's data objects; none without the
        /// node.
        /// </summary>
        public List<GooseSubscriberObject> LoadGooseSubscriber()
        {
            List<GooseSubscriberObject> subscribers = new List<GooseSubscriberObject>();
            tLN ln = GetGooseLN();
            if (ln == null || ln.DOI == null)
                return subscribers;

            List<ExtRefObject> extRefs;
            if (useExternalReference)
                extRefs = externalReference != null ? externalReference.ExtRefs : new List<ExtRefObject>();
            else
                extRefs = ln.Inputs != null && ln.Inputs.ExtRef != null ? ln.Inputs.ExtRef.Select(o => new ExtRefObject(o)).ToList() : new List<ExtRefObject>();

            foreach (tDOI doi in ln.DOI.Where(o => Utility.GetIndIndex(o.name) > 0))
            {
                subscribers.Add(new GooseSubscriberObject()
                {
                    Index = Utility.GetIndIndex(doi.name) - 1,
                    Input = doi.name,
                    ExtRef = extRefs.FirstOrDefault(o => o.Input == doi.name && o.DAName != QUALITY),
                    ExtRefQuality = withQuality ? extRefs.FirstOrDefault(o => o.Input == doi.name && o.DAName == QUALITY) : null
                });
            }

            return subscribers;
        }

        /// <summary>
        /// Keeps the subscriptions of the inputs: they replace the ExtRefs of the GOOSE node and the
        /// external references. False without the node.
        /// </summary>
        public bool SaveGooseSubscriber(List<GooseSubscriberObject> subscribers)
        {
            tLN ln = GetGooseLN();
            if (ln == null)
                return false;

            List<ExtRefObject> extRefs = new List<ExtRefObject>();
            foreach (GooseSubscriberObject subscriber in subscribers)
            {
                foreach (ExtRefObject extRef in new[] { subscriber.ExtRef, subscriber.ExtRefQuality }.Where(o => o != null))
                {
                    extRef.Input = subscriber.Input;
                    extRefs.Add(extRef);
                }
            }

            ln.Inputs = extRefs.Count > 0 ? new tInputs() { ExtRef = extRefs.Select(o => o.ToExtRef()).ToArray() } : null;
            if (externalReference != null)
                externalReference.ExtRefs = extRefs;

            return true;
        }

        private tLN GetGooseLN()
        {
            foreach (tLDevice device in new[] { ctrlDevice, digDevice })
            {
                tLN ln = device != null && device.LN != null ? device.LN.FirstOrDefault(o => o.lnType == GOOSE_LN_TYPE) : null;
                if (ln != null)
                    return ln;
            }

            return null;
        }
    }
}

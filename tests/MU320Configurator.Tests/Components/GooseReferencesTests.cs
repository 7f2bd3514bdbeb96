/*
 * Round-trips GOOSE subscriptions and the default states of the GOOSE inputs through a copy of the
 * small CID, and subscriptions through an .extref file. Subscriptions set through a Goose model
 * end up in an ExternalReference over the REASON_GOOSE_REFERENCES section. The default states sit
 * in a GooseInputDefaultState over REASON_GOOSE_INPUTS. Each object is saved before the SCL is
 * serialized. A reload then reads the subscriptions back both from the section and from the GOOSE
 * inputs node.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Components.GOOSE.Model;
using Components.GOOSE.Objects;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// The GOOSE subscriptions and the default states of the GOOSE inputs, kept in the private
    /// sections REASON_GOOSE_REFERENCES and REASON_GOOSE_INPUTS of a CID and in the .extref file
    /// sent with it.
    /// </summary>
    public class GooseReferencesTests : ComponentsCid
    {
        private static ExtRefObject Trip(string daName)
        {
            // Every reference built here points at the same publisher's Op signal; daName selects
            // either the value attribute or its quality attribute.
            return new ExtRefObject() { IEDName = "P1", LDInst = "LD0", LNClass = "PTRC", LNInst = "1", DOName = "Op", DAName = daName, CBLDInst = "LD0", CBName = "GoCB1", DataSetName = "Trips" };
        }

        [Fact]
        public void SubscriptionsAndInputStatesAreSavedIntoTheCidAndLoadedBack()
        {
            OpenSCL.Object scl = Load();
            ExternalReference references = new ExternalReference(Section(scl, "REASON_GOOSE_REFERENCES"));
            Assert.Empty(references.ExtRefs);

            Goose goose = new Goose(Ctrl(scl), null, references, "MU320", true, true);
            List<GooseSubscriberObject> inputs = goose.LoadGooseSubscriber();
            // The small CID's GOOSE inputs node yields three inputs, indexed from 0, so inputs[1]
            // is Ind2.
            Assert.Equal(new[] { 0, 1, 2 }, inputs.Select(o => o.Index));
            inputs[1].ExtRef = Trip("general");
            inputs[1].ExtRefQuality = Trip("q");
            // Saving the subscribers fills references, and references.Save writes them into its
            // section, both before the SCL is serialized.
            Assert.True(goose.SaveGooseSubscriber(inputs));
            Assert.True(references.Save());

            // This holds 32 states that all start as OFF; only index 4 is switched to ON.
            GooseInputDefaultState states = new GooseInputDefaultState(Section(scl, "REASON_GOOSE_INPUTS"), 32, "OFF");
            states.States[4] = "ON";
            Assert.True(states.Save());

            string saved = Path.Combine(folder, "saved.cid");
            scl.Serialize(saved);
            OpenSCL.Object reloaded = new OpenSCL.Object(saved, "Ed2");

            ExternalReference loaded = new ExternalReference(Section(reloaded, "REASON_GOOSE_REFERENCES"));
            // IntAddr joins the input, the publisher IED, the LD, the control block and the
            // dataset with semicolons. Ind2 appears twice, once for the value entry and once for
            // the quality entry.
            Assert.Equal(new[] { "Ind2;P1;LD0;GoCB1;Trips", "Ind2;P1;LD0;GoCB1;Trips" }, loaded.ExtRefs.Select(o => o.IntAddr));
            Assert.Equal(new[] { "general", "q" }, loaded.ExtRefs.Select(o => o.DAName));

            // The logic reads the subscriptions from the ExtRefs of the GOOSE inputs node.
            GooseSubscriberObject ind2 = new Goose(Ctrl(reloaded), null, null, "MU320", false, true).LoadGooseSubscriber().Single(o => o.ExtRef != null);
            Assert.Equal(1, ind2.Index);
            // Signal() joins IED and LD, then the LN class and instance, the DO and the DA, giving
            // P1LD0/PTRC1.Op.general.
            Assert.Equal("P1LD0/PTRC1.Op.general", ind2.ExtRef.Signal());
            Assert.Equal("q", ind2.ExtRefQuality.DAName);

            GooseInputDefaultState loadedStates = new GooseInputDefaultState(Section(reloaded, "REASON_GOOSE_INPUTS"), 32, "OFF");
            Assert.Equal("ON", loadedStates.States[4]);
            // The other 31 of the 32 states are still OFF after the reload.
            Assert.Equal(31, loadedStates.States.Count(o => o == "OFF"));
        }

        [Fact]
        public void ExtRefFileCarriesTheHashOfItsCid()
        {
            // No file exists at this path, so the reference list starts empty.
            ExternalReference references = new ExternalReference(Path.Combine(folder, "none.extref"));
            Assert.Empty(references.ExtRefs);
            ExtRefObject trip = Trip("general");
            trip.Input = "Ind1";
            references.ExtRefs.Add(trip);

            string fileName = Path.Combine(folder, "configuration.extref");
            // Save writes the given hash into the file, and a reader of that file gives it back as
            // Hash.
            Assert.True(references.Save(fileName, "0123456789abcdef", false));

            ExternalReference sent = new ExternalReference(fileName);
            Assert.Equal("0123456789abcdef", sent.Hash);
            Assert.Equal("Ind1;P1;LD0;GoCB1;Trips", Assert.Single(sent.ExtRefs).IntAddr);
        }
    }
}

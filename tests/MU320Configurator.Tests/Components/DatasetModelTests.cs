using System.Collections.Generic;
using System.Linq;
using Components.Dataset.Model;
using Components.IEC61850.Util;
using IEC61850.SCL;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// Datasets checked before a CID is saved or sent (DatasetModel.ValidateDatasets) and fixed
    /// with the user's consent (UpdateDatasets), as MainWindowViewModel and the driver do.
    /// </summary>
    public class DatasetModelTests : ComponentsCid
    {
        [Fact]
        public void MembersWithoutDataAreFoundAndRemovedWithTheControlBlocksOfAnEmptiedDataset()
        {
            OpenSCL.Object scl = Load();
            tLDevice ctrl = Ctrl(scl);
            List<tDataSet> datasets = null;

            Assert.False(DatasetModel.ValidateDatasets(ctrl, SCLObjectManagerBase.GetAllDevices(scl), ref datasets, true));
            Assert.Equal(new[] { "DigInput", "Spare" }, datasets.Select(o => o.name));

            Assert.True(DatasetModel.UpdateDatasets(datasets, "CTRL", null, scl));

            // DigInput keeps the members with data, and its control block takes the next revision.
            tDataSet digInput = Assert.Single(ctrl.LN0.DataSet);
            Assert.Equal(new[] { "Ind1", "Ind2", "Mod" }, digInput.FCDA.Select(o => o.doName));
            tGSEControl fastGoose = Assert.Single(ctrl.LN0.GSEControl);
            Assert.Equal(2u, fastGoose.confRev);
            // Spare is gone with the control block that sent it and that block's address.
            Assert.Equal(new[] { "FastGOOSE1" }, scl.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE.Select(o => o.cbName));

            Assert.True(DatasetModel.ValidateDatasets(ctrl, SCLObjectManagerBase.GetAllDevices(scl), ref datasets, false));
            Assert.Empty(datasets);
        }
    }
}

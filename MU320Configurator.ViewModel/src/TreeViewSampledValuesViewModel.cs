using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Tree of the sampled values tab: each analog device of the active configuration with its
    /// sampled value control blocks; a block opens its editor.
    /// </summary>
    public class TreeViewSampledValuesViewModel : ControlViewModelBase
    {
        public List<SampledValuesHierarchicalObjectViewModel> Items { get; private set; }

        public TreeViewSampledValuesViewModel()
        {
            Items = new List<SampledValuesHierarchicalObjectViewModel>();
            foreach (SampledValuesHierarchicalObject device in TreeViewPowerSystemViewModel.LoadAnalogDevices())
            {
                device.Children = new SampledValue(device.Text).LoadSampledValues()
                    .Select(sv => new SampledValuesHierarchicalObject { Text = sv.MessageName, SampledValue = sv, Parent = device, BoardDescription = device.BoardDescription })
                    .ToList();
                Items.Add(new SampledValuesHierarchicalObjectViewModel(device) { IsExpanded = true });
            }
        }
    }
}

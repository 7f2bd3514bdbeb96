using MU320Configurator.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// A node of the sampled values and power system trees: an analog device, with its sampled
    /// value control blocks as children.
    /// </summary>
    public class SampledValuesHierarchicalObjectViewModel : INotifyPropertyChanged
    {
        private readonly SampledValuesHierarchicalObject data;
        private bool isSelected;
        private bool isExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructors

        public SampledValuesHierarchicalObjectViewModel(SampledValuesHierarchicalObject data)
            : this(data, null)
        {
        }

        private SampledValuesHierarchicalObjectViewModel(SampledValuesHierarchicalObject data, SampledValuesHierarchicalObjectViewModel parent)
        {
            this.data = data;
            Parent = parent;
            Children = (data.Children ?? new List<SampledValuesHierarchicalObject>())
                .Select(child => new SampledValuesHierarchicalObjectViewModel(child, this))
                .ToList();
        }

        #endregion

        #region Properties

        public SampledValuesHierarchicalObject Data { get { return data; } }

        public SampledValuesHierarchicalObjectViewModel Parent { get; private set; }

        public List<SampledValuesHierarchicalObjectViewModel> Children { get; private set; }

        public bool HasItems { get { return Children.Count > 0; } }

        /// <summary>
        /// A control block node shows the name of the block it holds, also after an edit renamed it.
        /// </summary>
        public string Text { get { return data.SampledValue != null ? data.SampledValue.MessageName : data.Text; } }

        public string BoardDescription { get { return data.BoardDescription; } }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                    // The node's text may have changed while its editor was open.
                    RaisePropertyChanged("Text");
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        #endregion

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Wraps one BOM material as a bindable list row holding the material, a quantity and whether
 * releasing is enabled. Each setter returns early when the value is unchanged, so PropertyChanged
 * fires only on real changes, with the property name filled in by CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Mellavio.Model;

namespace Mellavio.ContentPages
{
    public class MaterialCell : INotifyPropertyChanged
    {
        private int _Quantity;
        private BomMaterial _Material;
        private bool _IsReleaseEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Quantity
        {
            get
            {
                return _Quantity;
            }
            set
            {
                if (_Quantity == value)
                    return;

                _Quantity = value;
                OnPropertyChanged();
            }
        }

        public BomMaterial Material
        {
            get
            {
                return _Material;
            }
            set
            {
                // object.Equals defers to BomMaterial's own equality, so a material equal to the
                // current one is not stored and raises nothing.
                if (Equals(_Material, value))
                    return;

                _Material = value;
                OnPropertyChanged();
            }
        }

        public bool IsReleaseEnabled
        {
            get
            {
                return _IsReleaseEnabled;
            }
            set
            {
                if (_IsReleaseEnabled == value)
                    return;

                _IsReleaseEnabled = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

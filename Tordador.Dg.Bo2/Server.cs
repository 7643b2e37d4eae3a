/*
 * Top-level server object holding its user and system databases. It raises PropertyChanged when
 * the Databases collection is replaced, so bound views can refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Server : DatabaseObjectBase, INotifyPropertyChanged {
        private ObservableCollection<IDatabaseObject> databases;
        public ObservableCollection<IDatabaseObject> Databases { 
            get {
                return this.databases;
            }
            // The event fires only when a different collection is assigned. Adding to or removing
            // from the current collection raises nothing here, and setting SystemDatabases never
            // raises it.
            set {
                if (value != this.databases) {
                    this.databases = value;
                    this.NotifyPropertyChanged(info: "Databases");
                }
            }
        }
        public ObservableCollection<IDatabaseObject> SystemDatabases { get; set; }
        public Server() {
            this.Type = DatabaseObjectDescTypeEnum.Server;
        }
        public override void InitializeBaseEp() {
            
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(sender: this, e: new PropertyChangedEventArgs(propertyName: info));
            }
        }
    }
}

/*
 * Declares the operations every MU320 link offers: fetch or push a configuration archive, and
 * check reachability.
 */
using Connections.Base;
using MU320Configurator.Util;

namespace MU320Configurator.MU320Connections
{
    public interface IMU320Connection : IConnection
    {
        MUResult ReceiveConfiguration();

        MUResult SendConfiguration(string filename);

        bool IsEquipmentAlive(int timeout);
    }
}

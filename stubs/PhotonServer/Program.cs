// Stand-in for the Photon cloud: runs the relay on 127.0.0.1 at the port PHOTON_PORT gives
// (default 5055) until the process is killed.
using System;
using System.Threading;

public static class Program
{
    public static void Main()
    {
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("PHOTON_PORT"), out port))
            port = 5055;
        PhotonRelay relay = new PhotonRelay();
        Console.WriteLine("Photon relay listening on 127.0.0.1:" + relay.Start(port));
        Thread.Sleep(Timeout.Infinite);
    }
}

using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace $rootnamespace$
{
  static class Program
  {
    static void Main()
    {
      ChannelServices.RegisterChannel(new TcpChannel($Port$), false);
      RemotingConfiguration.RegisterWellKnownServiceType(typeof($FullPMPTypeName$), "$PersistenceServerName$", WellKnownObjectMode.Singleton);
      Console.WriteLine("$ServerName$ listens on port $Port$; press Enter to stop.");
      Console.ReadLine();
    }
  }
}

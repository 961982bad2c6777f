using System.Net; using System.Net.Sockets; using Xunit;
public class ZzScratch8 {
    [Fact] public void EofSpin() {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
        var a = new AsyncSocket(IPAddress.Loopback, ((IPEndPoint)l.LocalEndpoint).Port);
        a.BeginConnect(); var srv = l.AcceptSocket();
        var buf = new DataBuffer(new byte[100]); new HeartMessage().WriteToBuffer(buf); srv.Send(buf.GetBuffer(), buf.Tell(), SocketFlags.None);
        System.Threading.Thread.Sleep(300); srv.Close(); System.Threading.Thread.Sleep(300);
        int n = 0; while (a.ReceiveMessage() != null) n++;
        System.Console.WriteLine("GOT " + n);
    }
}

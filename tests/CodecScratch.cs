using System;
using System.Linq;
using VoiceChat;
using Xunit;
using Xunit.Abstractions;
public class CodecScratch
{
    readonly ITestOutputHelper o;
    public CodecScratch(ITestOutputHelper o) { this.o = o; }
    static double Corr(float[] a, int ao, float[] b, int bo, int n) { double xy=0,xx=0,yy=0; for(int i=0;i<n;i++){double x=a[ao+i],y=b[bo+i];xy+=x*y;xx+=x*x;yy+=y*y;} return xy/Math.Sqrt(xx*yy+1e-9); }
    [Fact]
    public void CodecScratch10()
    {
        var sent = Enumerable.Range(0, 22050*2).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * (1000 + 200.0 * i / 22050) * i / 22050)).ToArray();
        var enc = new SpeexCodec(640, 1); var dec1 = new SpeexCodec(640, 1);
        var a = new System.Collections.Generic.List<float>(); var b = new System.Collections.Generic.List<float>();
        for (int k = 0; k + 5120 <= sent.Length; k += 5120)
        {
            var p = enc.Encode(sent.Skip(k).Take(5120).ToArray());
            a.AddRange(dec1.Decode(p)); b.AddRange(new SpeexCodec(640, 1).Decode(p));
        }
        for (int d = 0; d < 400; d += 1) { var c1 = Corr(sent, 0, a.ToArray(), d, 19000); if (c1 > 0.8) o.WriteLine("d=" + d + " one=" + c1 + " fresh=" + Corr(sent, 0, b.ToArray(), d, 19000)); }
        for (int k = 0; k < 4; k++) for (int off = 0; off < 5120; off += 640) o.WriteLine(k + " " + off + " " + Corr(sent, k*5120+off, b.ToArray(), k*5120+off+0, 640).ToString("F2") + " " + Math.Sqrt(b.Skip(k*5120+off).Take(640).Average(x=>x*x)).ToString("F2"));
    }
}

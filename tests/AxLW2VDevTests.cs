using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxVDEVCTRLLib;
using VDEVCTRLLib;
using Stubs;
using Xunit;

namespace Tests {
    public class AxLW2VDevTests {
        [Fact]
        public void EveryMemberRefusesWhileNoControlIsAttached() {
            var ax = new AxLW2VDev();
            int chan = 0;
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.IsConnected);
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.AddChannel("rpm", "1/min", 0, 8000, 0, ref chan));
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.AddChannelEx("rpm", "1/min", 0, 8000, 0, "ecu", 0, 0, 0, ref chan));
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.SetValue(0, 1.0));
        }

        // Hands the control in as AxHost does on Windows, where it creates the ActiveX control itself.
        class AttachedAxLW2VDev : AxLW2VDev {
            public AttachedAxLW2VDev(ILW2VDev control) {
                // The control must be stored in AxHost's private "instance" field before
                // AttachInterfaces and CreateSink run, because the wrapper forwards its calls to
                // what that step attaches. If the field were not found, GetField would return null
                // and the test would fail with a NullReferenceException.
                typeof(AxHost).GetField("instance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, control);
                AttachInterfaces();
                CreateSink();
            }
        }

        [Fact]
        public void ChannelsAndValuesReachTheAttachedControl() {
            var control = new LW2VDevStandIn();
            var ax = new AttachedAxLW2VDev(control);
            int rpm = -1, afr = -1;
            ax.AddChannel("rpm", "1/min", 0, 8000, 0, ref rpm);
            ax.AddChannelEx("afr", "", 10, 20, 0, "ecu", 2, 1, 0, ref afr);
            Assert.Equal(new[] { 0, 1 }, new[] { rpm, afr });
            ax.SetValue(afr, 14.7);
            Assert.Equal(14.7, control.channels[1].value);
            Assert.Equal("ecu", control.channels[1].devname);
            Assert.Equal(1, ax.IsConnected);
        }

        static int DispIdOf(MemberInfo member) {
            return member.GetCustomAttribute<DispIdAttribute>().Value;
        }

        [Fact]
        public void InteropDispIdsMatchBetweenInterfaceAndClass() {
            Assert.Equal(typeof(LW2VDevClass), typeof(LW2VDev).GetCustomAttribute<CoClassAttribute>().CoClass);
            // Special-name methods are the property accessors, so IsConnected is counted once as a
            // property. This leaves IsConnected, AddChannel, AddChannelEx and SetValue as the four
            // members.
            var members = typeof(ILW2VDev).GetMembers().Where(m => m.MemberType != MemberTypes.Method || !((MethodInfo)m).IsSpecialName).ToList();
            Assert.Equal(new[] { 1, 2, 3, 4 }, members.Select(DispIdOf).OrderBy(id => id));
            foreach (MemberInfo member in members) {
                // Single() also fails the test if the class has no member of that name or
                // overloads it.
                Assert.Equal(DispIdOf(member), DispIdOf(typeof(LW2VDevClass).GetMember(member.Name).Single()));
            }
        }
    }
}

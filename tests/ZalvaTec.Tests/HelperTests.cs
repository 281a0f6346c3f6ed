using Common;
using Common.Models;
using Common.Models.Command;
using Common.Models.Function;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Xunit;

namespace ZalvaTec.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Frame_ReadsBackAsKeyAndJson()
        {
            // A non-ASCII name and non-default IsResponse and Tag show that each field survives
            // encoding, not just its default.
            var sent = new ServerRunCommandCollectionModel { CommandName = "展厅全开", IsResponse = true, Tag = 7 };

            byte[] frame = Helper.MakeHeader8ByteData("SERV", sent);

            // Decoded as ServerReceiveFilter and MainWindowViewModel do.
            byte[] length = new byte[4];
            // Bytes 4 to 7 hold the body length, read as hex text; for example 00 00 01 2C gives
            // "0000012C", which is 300.
            Array.Copy(frame, 4, length, 0, 4);
            Assert.Equal("SERV", Encoding.UTF8.GetString(frame, 0, 4));
            Assert.Equal(frame.Length - 8, Convert.ToInt32(Helper.ByteToHexStr(length), 16));
            byte[] body = new byte[frame.Length - 8];
            Array.Copy(frame, 8, body, 0, body.Length);
            // The body is Base64 text of the JSON; both layers are read with Encoding.Default, as
            // the receivers do.
            byte[] data = Convert.FromBase64String(Encoding.Default.GetString(body));
            var got = JsonConvert.DeserializeObject<ServerRunCommandCollectionModel>(Encoding.Default.GetString(data));
            Assert.Equal(sent.CommandName, got.CommandName);
            Assert.True(got.IsResponse);
            Assert.Equal(7, got.Tag);
        }

        [Theory]
        [InlineData("0d", new byte[] { 0x0D })]
        [InlineData("01 0A ff", new byte[] { 0x01, 0x0A, 0xFF })]
        [InlineData("", new byte[0])]
        public void HexStrToByte_StripsSpaces(string hex, byte[] expected)
        {
            Assert.Equal(expected, Helper.HexStrToByte(hex));
        }

        /// <summary>
        /// What FuncUdpViewModel's save refuses: content the step's conversion cannot read.
        /// </summary>
        [Theory]
        [InlineData("0x0D")]
        [InlineData("AA,BB")]
        public void HexStrToByte_ThrowsOnATypo(string hex)
        {
            // Anything besides hex digits and spaces must throw; ThrowsAny leaves the exact
            // exception type open.
            Assert.ThrowsAny<Exception>(() => Helper.HexStrToByte(hex));
        }

        /// <summary>
        /// The step dialogs refuse through BaseViewModel.ValidateModel: a step with no host or a negative delay.
        /// </summary>
        [Fact]
        public void StepModel_RefusesNoHostAndANegativeDelay()
        {
            var step = new FunctionUdpModel { IP = "192.168.1.20", Port = 4352, Content = "x" };
            // validateAllProperties must be true, or only Required attributes are checked and the
            // range checks never run.
            Assert.True(Validator.TryValidateObject(step, new ValidationContext(step), null, true));

            var results = new List<ValidationResult>();
            // IP left unset, Port 0 and Delay -1 give one failure each; names are sorted so
            // attribute order doesn't matter.
            step = new FunctionUdpModel { Port = 0, Delay = -1 };
            Assert.False(Validator.TryValidateObject(step, new ValidationContext(step), results, true));
            Assert.Equal(new[] { "Delay", "IP", "Port" }, results.Select(r => r.MemberNames.Single()).OrderBy(n => n));
        }

        [Fact]
        public void ByteToHexStr_IsContiguous()
        {
            // Two upper-case digits per byte with no separator; 0x0D keeps its leading zero as
            // "0D".
            Assert.Equal("000DAB", Helper.ByteToHexStr(new byte[] { 0x00, 0x0D, 0xAB }));
            Assert.Equal("", Helper.ByteToHexStr(new byte[0]));
        }

        [Fact]
        public void Base64_RoundTripsUtf8()
        {
            Assert.Equal("主机 1", Helper.FromBase64(Helper.ToBase64("主机 1")));
            // A fixed expected value pins the byte encoding, so a change of encoding fails here
            // and not only in the round trip.
            Assert.Equal("5Li75py6", Helper.ToBase64("主机"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void FromBase64_EmptyGivesEmpty(string s)
        {
            Assert.Equal("", Helper.FromBase64(s));
            Assert.NotEmpty(Helper.HasMemo(s));
        }

        /// <summary>
        /// "1.2.3" must be refused even though IPAddress.TryParse accepts that short form.
        /// </summary>
        [Theory]
        [InlineData("192.168.0.1", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3", false)]
        [InlineData(null, false)]
        public void IsValidIp(string ip, bool valid)
        {
            Assert.Equal(valid, Helper.IsValidIp(ip));
        }

        /// <summary>
        /// Both '-' and ':' separators and either letter case are accepted; five groups or a
        /// non-hex digit are refused.
        /// </summary>
        [Theory]
        [InlineData("00-00-00-00-00-00", true)]
        [InlineData("aa:BB:cc:DD:ee:FF", true)]
        [InlineData("00-00-00-00-00", false)]
        [InlineData("0G-00-00-00-00-00", false)]
        [InlineData(null, false)]
        public void IsValidMac(string mac, bool valid)
        {
            Assert.Equal(valid, Helper.IsValidMac(mac));
        }

        [Fact]
        public void FormatMac_GivesSixBytes()
        {
            Assert.Equal(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB }, Helper.FormatMac("01-23-45-67-89-ab"));
        }

        /// <summary>
        /// Only 1 to 65535 are valid; 0 and 65536 sit just outside.
        /// </summary>
        [Theory]
        [InlineData(9090, true)]
        [InlineData(0, false)]
        [InlineData(65536, false)]
        public void IsValidPort(int port, bool valid)
        {
            Assert.Equal(valid, Helper.IsValidPort(port));
        }

        [Fact]
        public void IsCanTimingRun_FollowsTheDay()
        {
            // Only Monday is set, so the same rule gives true on Monday and false on Tuesday.
            var cm = new CommandCollectionModel { IsTime = true, Monday = true };

            Assert.True(Helper.IsCanTimingRun(DayOfWeek.Monday.ToString(), cm));
            Assert.False(Helper.IsCanTimingRun(DayOfWeek.Tuesday.ToString(), cm));
        }
    }
}

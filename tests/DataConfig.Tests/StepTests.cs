/*
 * Drives the configuration wizard's first three steps and the edition handlers against the SQL
 * Server process held by the StandIn class fixture. StepTests fill fields with Wizard.Set, advance
 * with Wizard.Next and check the returned messages together with Wizard.Step. An empty message
 * list means the step was accepted and the wizard moved on. HandlerTests resolve a named
 * AErpHandler through StructureMap, point its Db at the fixture's master database, and compare the
 * account sets it lists with those that pass its Valid check. Host.Iis is called before
 * Wizard.Start in the tests whose step three depends on the IIS value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using ConfigGuide.Entity;
using ConfigGuide.Handlers;
using ConfigGuide.Util;
using StructureMap;
using Tests.Shared;
using Xunit;

namespace DataConfig.Tests
{
    public class StepTests : IClassFixture<StandIn>
    {
        readonly StandIn standIn;

        public StepTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>Step 1 with the stand-in as server; the messages Next showed.</summary>
        internal static List<string> Connect(Wizard wizard, StandIn standIn, string password = SqlServerStandInProcess.Password)
        {
            // Logs in as sa to the fixture's server. The password defaults to the one the server
            // process uses, so passing any other value exercises the failure path.
            wizard.Set("Txt_ServerName", standIn.Server.DataSource);
            wizard.Set("txtUser", "sa");
            wizard.Set("txtPassword", password);
            // Next returns the messages the step showed. An empty list means the wizard went on to
            // step 2.
            return wizard.Next();
        }

        /// <summary>
        /// Flattens the grid into "cell0|cell1" strings inside wizard.Read. For example, the CaiMao
        /// edition's single row reads as CM_DEMO, a bar, then its set name.
        /// </summary>
        static List<string> Grid(Wizard wizard) => wizard.Read(() =>
            wizard.Control<DataGridView>("dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value).ToList());

        [Fact]
        public void StepsOneToThreeWithTheCaiMaoEdition()
        {
            // With 2, step three accepts the site. StepThreeRefuses shows that 1 and 0 make it
            // refuse with the same message.
            Host.Iis(2);
            using (var wizard = Wizard.Start())
            {
                Assert.Empty(Connect(wizard, standIn));
                Assert.Equal(2, wizard.Step);
                // Only one account set is listed for this edition, so row 0 is the one selected
                // before moving on.
                Assert.Equal(new[] { "CM_DEMO|财贸演示账套" }, Grid(wizard));
                // The selection is set inside Read, and the value of the assignment expression
                // gives Read something to return.
                wizard.Read(() => wizard.Control<DataGridView>("dataGridView1").Rows[0].Selected = true);
                Assert.Empty(wizard.Next());
                Assert.Equal(3, wizard.Step);
                wizard.Set("txtVDName", "SyncSite");
                wizard.Set("txtVDPort", "9600");
                Assert.Empty(wizard.Next());
                Assert.Equal(4, wizard.Step);
                // Step four's labels echo the edition, the site name and port typed in step three,
                // and the database and set name chosen in step two.
                Assert.Equal(new[] { "安装版本：全渠道业务同步中心 - 财贸版", "网站名称：SyncSite", "网站端口：9600", "数据库名：CM_DEMO", "账套名称：财贸演示账套" },
                    wizard.Read(() => new[] { "labelVersion", "labelSiteName", "labelPort", "labelDbName", "labelCom" }.Select(n => wizard.Control<Label>(n).Text).ToArray()));
            }
        }

        [Fact]
        public void AWrongPasswordIsReported()
        {
            using (var wizard = Wizard.Start())
            {
                // A wrong password keeps the wizard on step 1 and yields exactly one message,
                // which names the user.
                List<string> messages = Connect(wizard, standIn, "wrong");
                Assert.StartsWith("数据库连接失败！", Assert.Single(messages));
                Assert.Contains("sa", messages[0]);
                Assert.Equal(1, wizard.Step);
            }
        }

        [Fact]
        public void StepTwoRefusesNoChoice()
        {
            using (var wizard = Wizard.Start())
            {
                Assert.Empty(Connect(wizard, standIn));
                // ClearSelection returns nothing, so the lambda returns 0 for Read. With no row
                // selected, Next must refuse.
                wizard.Read(() => { wizard.Control<DataGridView>("dataGridView1").ClearSelection(); return 0; });
                Assert.Equal(new[] { "请选择账套！\n" }, wizard.Next());
                Assert.Equal(2, wizard.Step);
            }
        }

        [Theory]
        [InlineData("", "9600", 2, "网站名称不能为空")]
        [InlineData("SyncSite", " ", 2, "网站端口不能为空")]
        [InlineData("SyncSite", "96a", 2, "网站端口只能是数值类型")]
        [InlineData("SyncSite", "9600", 1, "本机上没有安装IIS,请确认！")]
        [InlineData("SyncSite", "9600", 0, "本机上没有安装IIS,请确认！")]
        public void StepThreeRefuses(string name, string port, int iis, string message)
        {
            // The IIS value is set before Wizard.Start. The rows with a valid name and port fail
            // only because of it.
            Host.Iis(iis);
            using (var wizard = Wizard.Start())
            {
                Assert.Empty(Connect(wizard, standIn));
                // Step two passes without touching the grid, so a row is already selected when
                // that step opens.
                Assert.Empty(wizard.Next());
                wizard.Set("txtVDName", name);
                wizard.Set("txtVDPort", port);
                // Each case yields exactly one message. The port " " counts as empty, while "96a"
                // passes the empty check but fails the numeric one.
                Assert.Equal(new[] { message }, wizard.Next());
                Assert.Equal(3, wizard.Step);
            }
        }
    }

    public class HandlerTests : IClassFixture<StandIn>
    {
        readonly StandIn standIn;

        static HandlerTests()
        {
            // Creates ConfigGuide.StructureMapBootstrapper by reflection; passing true reaches a
            // non-public constructor. This runs once for the class, before Handler resolves any
            // edition by name.
            Activator.CreateInstance(typeof(AErpHandler).Assembly.GetType("ConfigGuide.StructureMapBootstrapper"), true);
        }

        public HandlerTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        static AErpHandler Handler(string key, SqlServerStandInProcess server)
        {
            // Resolves the handler registered under the edition key. Its Db is then replaced by a
            // helper on master of the given server, so that GetZhangTaos and Valid query that
            // server.
            var handler = ObjectFactory.GetNamedInstance<AErpHandler>(key);
            handler.Db = new SQLHelper(server.DataSource, "sa", SqlServerStandInProcess.Password, "master");
            return handler;
        }

        /// <summary>As FormMain does: a set whose check throws is skipped.</summary>
        static bool Valid(AErpHandler handler, ZhangTaoEntity set)
        {
            // Any exception from Valid counts as not valid, so one broken set does not stop the
            // checks of the others.
            try { return handler.Valid(set); }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Database names are sorted ordinally and joined with spaces, so the comparison does not
        /// depend on list order. For example, CM_OLD and CM_DEMO give "CM_DEMO CM_OLD".
        /// </summary>
        static string Names(IEnumerable<ZhangTaoEntity> sets) => string.Join(" ", sets.Select(s => s.Database).OrderBy(d => d, StringComparer.Ordinal));

        [Theory]
        [InlineData("CaiMao", "CM_DEMO CM_OLD", "CM_DEMO")]
        [InlineData("CaiMaoNet", "CM_DEMO CM_OLD", "CM_DEMO")]
        [InlineData("HuiHuang", "FZS_DEMO HH_DEMO HH_OLD HH_T5", "HH_DEMO")]
        [InlineData("HHOnline", "FZS_DEMO HH_DEMO HH_OLD HH_T5", "HH_DEMO")]
        [InlineData("FuZhuangS", "FZS_DEMO FZS_OLD HH_DEMO HH_OLD HH_T5", "FZS_DEMO")]
        [InlineData("FuZhuangNet", "FZNET_DEMO FZNET_OLD MY_DEMO", "FZNET_DEMO MY_DEMO")]
        [InlineData("FuZhuangMuYing", "FZNET_DEMO FZNET_OLD", "FZNET_DEMO")]
        [InlineData("QianFang", "QF_DEMO", "QF_DEMO")]
        public void TheEditionsHandlerFindsAndChecksItsAccountSets(string key, string found, string valid)
        {
            AErpHandler handler = Handler(key, standIn.Server);
            List<ZhangTaoEntity> sets = handler.GetZhangTaos();
            // found lists every set the handler returns, and valid is the subset that passes
            // Valid. For example, FuZhuangNet lists FZNET_DEMO, FZNET_OLD and MY_DEMO, of which
            // FZNET_DEMO and MY_DEMO pass.
            Assert.Equal(found, Names(sets));
            Assert.Equal(valid, Names(sets.Where(s => Valid(handler, s))));
        }

        [Fact]
        public void ACheckWhoseQueryFailsLeavesTheNextSetCheckable()
        {
            AErpHandler handler = Handler("FuZhuangS", standIn.Server);
            // CM_DEMO has no sysdata table, so the check's query fails.
            Assert.False(Valid(handler, new ZhangTaoEntity("财贸", "CM_DEMO")));
            // The query that failed on the line above must not leave the handler unable to check
            // FZS_DEMO.
            Assert.True(Valid(handler, new ZhangTaoEntity("服装", "FZS_DEMO")));
        }

        [Fact]
        public void AnOfflineAccountSetIsSkipped()
        {
            // This test uses its own server started from the shipped data, so taking databases
            // offline does not touch the fixture the other tests share.
            using (var server = SqlServerStandInProcess.Start(Host.ShippedData))
            {
                using (var connection = new SqlConnection(server.ConnectionString("master")))
                {
                    connection.Open();
                    new SqlCommand("ALTER DATABASE CM_DEMO SET OFFLINE", connection).ExecuteNonQuery();
                    new SqlCommand("ALTER DATABASE FZNET_DEMO SET OFFLINE", connection).ExecuteNonQuery();
                }
                AErpHandler caiMao = Handler("CaiMao", server);
                List<ZhangTaoEntity> sets = caiMao.GetZhangTaos();
                // The offline CM_DEMO is still listed by the CaiMao handler but fails its check.
                // With FZNET_DEMO offline, the FuZhuangNet handler lists no set at all.
                Assert.Equal("CM_DEMO CM_OLD", Names(sets));
                Assert.DoesNotContain(sets, s => Valid(caiMao, s));
                Assert.Empty(Handler("FuZhuangNet", server).GetZhangTaos());
            }
        }
    }
}

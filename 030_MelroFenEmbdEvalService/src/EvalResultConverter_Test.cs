/*
 * Smoke test that loads two captured engine results from fixed files on drive C and checks that
 * EvalResultConverter returns an argument for each. Init must run first because the string fields
 * start unset.
 */
using NUnit.Framework;
using System.IO;
using MelroFen.EmbdEvalService;

namespace MelroFen.EmbdEvalService
{
    [TestFixture]
    public class EvalResultConverter_Test
    {
        string data1;
        string data2;
        string data3;
        private void Init()
        {
            data1 = File.ReadAllText(@"c:\data1.txt");
            data2 = File.ReadAllText(@"c:\data2.txt");
            data3 = File.ReadAllText(@"c:\data3.txt");
        }

        [Test]
        public void Test()
        {
            Init();
            var result1 = EvalResultConverter.ToEmbdEvalResultArg(data2);
            Assert.IsNotNull(result1);
            var result2 = EvalResultConverter.ToEmbdEvalResultArg(data3);
            Assert.IsNotNull(result2);
        }
    }
}

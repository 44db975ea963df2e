/*
 * Tests Form1's private helpers by reflection. Call invokes a named static or instance method and
 * rethrows the inner exception, and ReadFile writes bytes to a temporary file, reads it back
 * through a new form and deletes the file even when reading throws. The tests cover composing
 * combining and spacing sound marks, reading Shift_JIS and UTF-8 with and without a BOM, and the
 * error on an empty file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace Dakuten.Tests
{
    public class Form1Tests
    {
        private static object Call(object target, string name, params object[] args)
        {
            var method = typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Unwrapping lets Assert.Throws<Exception> match the exact exception instead of
                // TargetInvocationException.
                throw ex.InnerException;
            }
        }

        private static string ReadFile(byte[] bytes)
        {
            string file_path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file_path, bytes);
                using (var form = new Form1())
                {
                    return (string)Call(form, "ReadFileWithEncoding", file_path);
                }
            }
            finally
            {
                File.Delete(file_path);
            }
        }

        [Fact]
        public void ReplaceComposesDakutenAndHandakuten()
        {
            Assert.Equal("がパ", Call(null, "ReplaceDakutenAndHandakutenCharacters", "か\u3099ハ\u309A"));
            // Spacing marks compose with か and ハ, but stay beside 「 and あ, which have no composed
            // form.
            Assert.Equal("がパ「゛」あ゜", Call(null, "ReplaceDakutenAndHandakutenCharacters", "か゛ハ゜「゛」あ゜"));
        }

        [Fact]
        public void ReadFileWithEncodingReadsShiftJisAndUtf8()
        {
            string text = "濁点や半濁点が分離した文字はこのファイルに含まれていません。ガギグゲゴパピプペポ";
            Assert.Equal(text, ReadFile(Encoding.GetEncoding("shift_jis").GetBytes(text)));
            Assert.Equal(text, ReadFile(Encoding.UTF8.GetBytes(text)));
            Assert.Equal(text, ReadFile(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(text)).ToArray()));
        }

        [Fact]
        public void ReadFileWithEncodingThrowsOnEmptyFile()
        {
            var ex = Assert.Throws<Exception>(() => ReadFile(new byte[0]));
            Assert.Equal("文字コードを判定できませんでした。", ex.Message);
        }
    }
}

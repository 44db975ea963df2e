using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Dakuten
{
    public class Form1 : Form
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public Form1()
        {
            this.InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            var ofd = new OpenFileDialog()
            {
                Title = "テキストファイルを選択してください",
                Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル (*.*)|*.*",
                Multiselect = true,
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                foreach (string file_path in ofd.FileNames)
                {
                    ProcessFile(file_path);
                }

                MessageBox.Show(this, "処理が完了しました。アプリケーションを終了します。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            else
            {
                this.Close();
            }
        }

        private void ProcessFile(string file_path)
        {
            try
            {
                string input_text = ReadFileWithEncoding(file_path);

                //結合文字があるか。
                if (System.Text.RegularExpressions.Regex.IsMatch(input_text, "[\u3099\u309A]|(.)゛|(.)゜"))
                {
                    var result = MessageBox.Show(this, "このファイルには濁点または半濁点が分離した文字が含まれています。\n処理を実行しますか？", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        string output_text = Form1.ReplaceDakutenAndHandakutenCharacters(input_text);

                        System.IO.File.WriteAllText(file_path, output_text, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));//ついでにBOMなしのUTF-8で保存する。
                    }
                }
                else
                {
                    MessageBox.Show(this, "このファイルには濁点や半濁点が分離した文字は含まれていません。\nファイルパス: " + file_path, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,"エラーが発生しました: " + ex.Message + "\nファイルパス: " + file_path,Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 濁点または半濁点が分離した文字が含まれているかを判定する。
        /// https://www.aozora.gr.jp/text_writing_manual.html#kana_3099
        /// </summary>
        private static bool ContainsDakutenOrHandakuten(string input)
        {
            string pattern_dakuten_or_handakuten = @"([か-こさ-そた-とは-ほカ-コサ-ソタ-トハ-ホ])゛|([は-ほハ-ホ])゜";
            return System.Text.RegularExpressions.Regex.IsMatch(input, pattern_dakuten_or_handakuten);
        }

        private static string ReplaceDakutenAndHandakutenCharacters(string input)
        {
            //結合しない濁点・半濁点（゛゜）は、合成できるかなの後ろにあるときだけ結合文字に置き換える。
            input = System.Text.RegularExpressions.Regex.Replace(input, "([\u3041-\u30FF])([゛゜])", m => { string composed = (m.Groups[1].Value + (m.Groups[2].Value == "゛" ? "\u3099" : "\u309A")).Normalize(System.Text.NormalizationForm.FormC); return composed.Length == 1 ? composed : m.Value; });
            return input.Normalize(System.Text.NormalizationForm.FormC);
        }

        /// <summary>
        /// ファイルの文字コードを推測して読み込む。
        /// </summary>
        /// <param name="filePath">読み込むファイルのパス</param>
        /// <returns>ファイルの内容</returns>
        private string ReadFileWithEncoding(string filePath)
        {
            // ファイルをバイナリで読み込む
            byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
            Ude.CharsetDetector cdet = new Ude.CharsetDetector();
            cdet.Feed(fileBytes, 0, fileBytes.Length);
            cdet.DataEnd();
            if (cdet.Charset != null)
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(cdet.Charset);
                return encoding.GetString(fileBytes).TrimStart('\uFEFF');//GetStringはBOMを残すので取り除く。
            }

            throw new Exception("文字コードを判定できませんでした。");
        }
        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "濁点消去";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

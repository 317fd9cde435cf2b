/*
 * Defines a small borderless, semi-transparent black window that stays on top and opens centred on
 * screen, showing one line of white, centred text. The text starts empty and is read and written
 * through LoaderText, which goes straight to the label filling the window.
 */
namespace Lanlavik.Revit.LannoVik.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    ///     Represents the loader form.
    /// </summary>
    public class LoaderForm : Form
    {
        /// <summary>
        ///     Designer components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///     Label that shows the loading text
        /// </summary>
        private Label LoadingText;

        #region Constructors and Destructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public LoaderForm()
        {
            // Builds the label and applies the form settings; LoaderText works only once this has
            // run.
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the loading text
        /// </summary>
        public string LoaderText
        {
            get => this.LoadingText.Text;
            set => this.LoadingText.Text = value;
        }
        #endregion

        #region Private Methods

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so the null check skips it. The label is
            // released through the form's control collection by the base call.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Initializes the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadingText = new Label();
            this.SuspendLayout();
            // 
            // LoadingText
            // 
            this.LoadingText.BackColor = Color.Transparent;
            this.LoadingText.Dock = DockStyle.Fill;
            this.LoadingText.Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LoadingText.ForeColor = Color.White;
            this.LoadingText.ImageAlign = ContentAlignment.MiddleRight;
            this.LoadingText.Location = new Point(0, 0);
            this.LoadingText.Name = nameof(LoadingText);
            this.LoadingText.Size = new Size(242, 53);
            this.LoadingText.TabIndex = 44;
            this.LoadingText.Text = string.Empty;
            this.LoadingText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LoaderForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(242, 53);
            this.ControlBox = false;
            this.Controls.Add(this.LoadingText);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(LoaderForm);
            this.Opacity = 0.6;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = string.Empty;
            this.TopMost = true;
            this.TransparencyKey = Color.Maroon;
            this.ResumeLayout(false);
        }
        #endregion
    }
}

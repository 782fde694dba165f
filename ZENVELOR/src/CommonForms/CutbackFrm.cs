// Missing from the shipped files: the SELLARIOCutback dialog, written from its caller
// (AutocadCommand.Cutback: new CutbackFrm(uiBase), shown modeless, licence checked) and the cutback
// work the plug-in holds (the SubtractCutback command, help section Cutback).
using System;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Cutback of the proposed massing: subtracts the chosen cutback solids from the proposed solids
    /// (the interference is kept on layer CutbackInterference), with the cutback instructions.
    /// </summary>
    public class CutbackFrm : Form
    {
        private readonly ZENVELORBase uiBase;

        public CutbackFrm(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            Name = "SELLARIOCutback";
            Text = "SELLARIO Cutback";
            ClientSize = new System.Drawing.Size(320, 110);
            var label = new Label { Text = "Select the proposed solids, then the cutback solids to subtract from them.", Dock = DockStyle.Top, Height = 40 };
            var subtract = new Button { Text = "Subtract Cutback", Dock = DockStyle.Top };
            subtract.Click += (s, e) => uiBase.EntityBll.SendCommand("SubtractCutback ");
            var help = new Button { Text = "Help", Dock = DockStyle.Bottom };
            help.Click += (s, e) => Helper.OpenKnowledgeBase(Helper.HelpSections.Cutback);
            Controls.Add(subtract);
            Controls.Add(label);
            Controls.Add(help);
        }
    }
}

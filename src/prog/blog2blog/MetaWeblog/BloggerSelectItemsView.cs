#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace blog2blog
{
	/// <summary>
	/// Lets the user choose which journal entries to act on.
	/// </summary>
	public class BloggerSelectItemsView : Form
	{
		public bool isCanceled;
		#region Controls Definition

		private TreeView treeView1;

		private string MessageString;
		private System.Windows.Forms.Label SelectionLabel;
		private System.Windows.Forms.Button BloggerSelectionFinishButton;
		private System.Windows.Forms.Button BloggerSelectionCancelButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components;

		#endregion

		#region Constructor, Disposer, InitializeComponent

		/// <summary>
		/// Builds "All Entries" with child groups of 50, each holding entry nodes whose Tag is the
		/// Entry.
		/// </summary>
		public BloggerSelectItemsView(Journal jData, bool showPrivateEntries, String typeOfSelector)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			#region Create views

			this.treeView1.Nodes.Add("All Entries");

			// Keep track of the actual entry offset value as we create folders for entries.
			int actualEntryOffset= 0;
	
      MessageString= typeOfSelector;

			int nodeEntryMax= 49; 
			int nodeEntryMin= 0;
			
			int CurrentNode= 0;

			treeView1.Nodes[0].Nodes.Add("Entries " + nodeEntryMin + " - " + nodeEntryMax);
			treeView1.Nodes[0].Nodes[CurrentNode].Checked= true;
			
			// Create the views
			foreach (Entry entry in jData.GetEntries())
			{
				// If you have reached 50, make a new grouping of entries
				if (actualEntryOffset % 50 == 0 && actualEntryOffset !=  0)
				{
					CurrentNode++;
					nodeEntryMin= CurrentNode * 50;
					nodeEntryMax= ((CurrentNode + 1) * 50) - 1;

					treeView1.Nodes[0].Nodes.Add("Entries " + nodeEntryMin + " - " + nodeEntryMax);
					treeView1.Nodes[0].Nodes[CurrentNode].Checked= true;
				}

				// Add all entried of a journal otherwise only non private ones
				if (entry.privateentry==false || 
					(entry.privateentry==true && showPrivateEntries==true))
				{
					// Add the entries to tree
					TreeNode treeNode = new TreeNode();

					if(entry.title != null)
					{
						treeNode.Text= actualEntryOffset + ": " + entry.title;
					}
					else
					{
						// Entries without a title are labelled by id and publish date.
						treeNode.Text= actualEntryOffset + ": " + "Entry ID: " + entry.entryID + " published on " + entry.published;
					}
					// The Finish handler casts this Tag back to Entry.
					treeNode.Tag= entry;
					treeNode.Checked= true;

					treeView1.Nodes[0].Nodes[CurrentNode] .Nodes.Add(treeNode);

					actualEntryOffset++;
				}
			}

			// Attached after the initial checks. Programmatic changes report
			// TreeViewAction.Unknown and are ignored by the handler anyway.
			treeView1.AfterCheck += new TreeViewEventHandler(node_AfterCheck);

			treeView1.Nodes[0].Checked= true;
			// Expands the root so the groups are visible on open.
			treeView1.Nodes[0].Toggle();

      SelectionLabel.Text+= MessageString;
			this.isCanceled= false;
			
			#endregion
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SelectionLabel = new System.Windows.Forms.Label();
			this.BloggerSelectionFinishButton = new System.Windows.Forms.Button();
			this.BloggerSelectionCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.CheckBoxes = true;
			this.treeView1.FullRowSelect = true;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(8, 32);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(272, 272);
			this.treeView1.TabIndex = 0;
			// 
			// SelectionLabel
			// 
			this.SelectionLabel.Location = new System.Drawing.Point(16, 8);
			this.SelectionLabel.Name = "SelectionLabel";
			this.SelectionLabel.Size = new System.Drawing.Size(256, 16);
			this.SelectionLabel.TabIndex = 1;
			this.SelectionLabel.Text = "Please Select the Entries to ";
			// 
			// BloggerSelectionFinishButton
			// 
			this.BloggerSelectionFinishButton.Location = new System.Drawing.Point(200, 312);
			this.BloggerSelectionFinishButton.Name = "BloggerSelectionFinishButton";
			this.BloggerSelectionFinishButton.Size = new System.Drawing.Size(72, 32);
			this.BloggerSelectionFinishButton.TabIndex = 2;
			this.BloggerSelectionFinishButton.Text = "Finish";
			this.BloggerSelectionFinishButton.Click += new System.EventHandler(this.BloggerSelectionFinishButton_Click);
			// 
			// BloggerSelectionCancelButton
			// 
			this.BloggerSelectionCancelButton.Location = new System.Drawing.Point(16, 312);
			this.BloggerSelectionCancelButton.Name = "BloggerSelectionCancelButton";
			this.BloggerSelectionCancelButton.Size = new System.Drawing.Size(80, 32);
			this.BloggerSelectionCancelButton.TabIndex = 3;
			this.BloggerSelectionCancelButton.Text = "Cancel";
			this.BloggerSelectionCancelButton.Click += new System.EventHandler(this.BloggerSelectionCancelButton_Click);
			// 
			// BloggerSelectItemsView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 350);
			this.Controls.Add(this.BloggerSelectionCancelButton);
			this.Controls.Add(this.BloggerSelectionFinishButton);
			this.Controls.Add(this.SelectionLabel);
			this.Controls.Add(this.treeView1);
			this.Name = "BloggerSelectItemsView";
			this.Text = "Journal Entry Selector";
			this.ResumeLayout(false);
		}
		#endregion

		#region Private Methods

		private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked) 
		{
			foreach (TreeNode node in treeNode.Nodes) 
			{
				node.Checked= nodeChecked;

				if (node.Nodes.Count > 0) 
				{
					// If the current node has child nodes, 
					// call the CheckAllChildsNodes method recursively.
					this.CheckAllChildNodes(node, nodeChecked);
				}
			}
		}

		#endregion

		#region Event Handlers

		private void node_AfterCheck(object sender, TreeViewEventArgs e) 
		{ 
			// The code only executes if the user caused the checked state to change. 
			if ( e.Action == TreeViewAction.ByKeyboard || 
				e.Action == TreeViewAction.ByMouse ) 
			{
				// Changes made by CheckAllChildNodes report an Unknown action, so they do not
				// trigger this cascade again.
				if ( e.Node.Nodes.Count > 0 ) 
				{ 
					this.CheckAllChildNodes( e.Node, e.Node.Checked ); 
				} 
			} 
		}

		private void BloggerSelectionCancelButton_Click(object sender, System.EventArgs e)
		{
			// Callers read isCanceled after the form closes to tell Cancel from Finish.
			this.isCanceled= true;
			this.Close();
		}

		/// <summary>
		/// Sets selectedForAction only for entries in the tree. Private entries left out keep their
		/// previous value.
		/// </summary>
		private void BloggerSelectionFinishButton_Click(object sender, System.EventArgs e)
		{
			// Enumerate through all of the views
			foreach(TreeNode temptreeNode in treeView1.Nodes[0].Nodes)
			{
				// Enumerate through all of the entries in the view
				foreach(TreeNode treeNode in temptreeNode.Nodes)
				{
					// Set all of the checked ones as selected to either publish, download or upload
					if (treeNode.Checked)
					{
						((Entry)treeNode.Tag).selectedForAction= true;
					}
					else
					{
						((Entry)treeNode.Tag).selectedForAction= false;
					}
				}
			}

			Close();
		}

		#endregion
	}
}

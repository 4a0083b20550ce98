using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using Alritec.Framework.Plugin.Core.Command;
using Alritec.Framework.Plugin.Core.Util;
using Res = NNPrinterPluginManagement.Properties.Resources;

namespace Alritec.Framework.Plugin.Core.Plugin
{
    /// <summary>
    /// One function of a plug-in: an element of a function set. Its element name picks the
    /// factory that builds its item (menu item, toolbar item, tree node); its Class attribute
    /// names the command it runs.
    /// </summary>
    public sealed class Function
    {
        private static readonly ILog _logger = LogUtil.GetLogger<Function>();
        private readonly PlugIn plugIn;
        private readonly string name;
        private readonly Dictionary<string, string> properties;

        internal Function(PlugIn plugIn, string name, Dictionary<string, string> properties, bool isItem)
        {
            this.plugIn = plugIn;
            this.name = name;
            this.properties = properties;
        }

        public PlugIn PlugIn
        {
            get { return this.plugIn; }
        }

        /// <summary>The element name.</summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>The Id attribute; an element without one is known by its name.</summary>
        public string Id
        {
            get
            {
                string id;
                return this.properties.TryGetValue(Res.Id, out id) ? id : this.name;
            }
        }

        /// <summary>The Text attribute, else the Id.</summary>
        public string Text
        {
            get
            {
                string text;
                return this.properties.TryGetValue(Res.Text, out text) ? text : this.Id;
            }
        }

        public Dictionary<string, string> Properties
        {
            get { return this.properties; }
        }

        /// <summary>The Id of the function this one is placed before.</summary>
        internal string ResourceURI()
        {
            string value;
            this.properties.TryGetValue(Res.InsertBefore, out value);
            return value;
        }

        /// <summary>The comma-separated Ids of the functions placed before this one.</summary>
        internal string GetContainer()
        {
            string value;
            return this.properties.TryGetValue(Res.InsertAfter, out value) ? value : "";
        }

        internal void SetContainer(string value)
        {
            this.properties[Res.InsertAfter] = value;
        }

        /// <summary>Builds the item of the function (all functions but managed and global ones).</summary>
        internal object SetValue(object owner, ArrayList items)
        {
            return this.BuildItem(owner, items);
        }

        /// <summary>Builds the item of the function (the visible ones).</summary>
        internal object Validate(object owner, ArrayList items)
        {
            return this.BuildItem(owner, items);
        }

        /// <summary>Through the factory of the element name; a function without one builds no item.</summary>
        private object BuildItem(object owner, ArrayList items)
        {
            object factory = PlugIn.GetFactory(this.name);
            if (factory is Commands.ICommandFactory)
            {
                return ((Commands.ICommandFactory)factory).CreateCommand(owner, this, items);
            }
            if (factory is ItemFactories.ICommandFactory)
            {
                return ((ItemFactories.ICommandFactory)factory).Create(owner, this, items);
            }
            return null;
        }

        /// <summary>Whether the function's command may run now.</summary>
        internal bool CanRun()
        {
            AbstractCommand command = this.CreateObject() as AbstractCommand;
            return command == null || command.IsValid();
        }

        /// <summary>An object of the function's Class, or null when it names none.</summary>
        public object CreateObject()
        {
            string className;
            if (!this.properties.TryGetValue(Res.Class, out className) || string.IsNullOrEmpty(className))
            {
                return null;
            }
            return this.plugIn.CreateObject(className);
        }

        /// <summary>
        /// Runs the function: a command is run; a form is shown (as a child of the main MDI
        /// window when there is one). A failure is logged.
        /// </summary>
        public void Run(object owner)
        {
            try
            {
                object command = this.CreateObject();
                AbstractCommand abstractCommand = command as AbstractCommand;
                Form form = command as Form;
                if (abstractCommand != null)
                {
                    abstractCommand.Owner = owner;
                    abstractCommand.Run();
                }
                else if (form != null)
                {
                    Form parent = owner as Form;
                    if (parent == null || !parent.IsMdiContainer)
                    {
                        parent = null;
                        foreach (Form open in Application.OpenForms)
                        {
                            if (open.IsMdiContainer)
                            {
                                parent = open;
                                break;
                            }
                        }
                    }
                    if (parent != null)
                    {
                        form.MdiParent = parent;
                    }
                    form.Show();
                }
                else
                {
                    _logger.Error("Function " + this.Id + " has no command to run");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Function " + this.Id + " failed", ex);
            }
        }
    }
}

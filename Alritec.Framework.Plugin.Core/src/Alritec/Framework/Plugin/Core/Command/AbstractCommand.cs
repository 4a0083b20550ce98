namespace Alritec.Framework.Plugin.Core.Command
{
    /// <summary>A function's command: runs when the function is run and its SetValid allows it.</summary>
    public abstract class AbstractCommand
    {
        /// <summary>The window or control the function's item belongs to (null when run by Id).</summary>
        public object Owner { get; set; }

        protected abstract void RunCommand();

        /// <summary>Whether the command may run now.</summary>
        protected virtual bool SetValid()
        {
            return true;
        }

        public bool IsValid()
        {
            return this.SetValid();
        }

        public void Run()
        {
            if (this.SetValid())
            {
                this.RunCommand();
            }
        }
    }
}

using System.Windows.Input;
using WPFCustomControls;
using ExplorerFramework;

namespace MaxWpfContent
{
    /// <summary>
    /// One wrapped command can be shared by several explorers, because the explorer is assigned on
    /// every call.
    /// </summary>
    public class ExplorerCommand : RequeryableCommandAdapter
    {
        #region Public Properties
        /// <summary>
        /// A reference to the Command this class wraps.
        /// </summary>
        public Command Command { get; set;}

        /// <summary>
        /// Sets the Explorer in the internal command before executing it.  This allows the same command
        /// to be used on different Explorer instances.
        /// </summary>
        public Explorer Explorer { get; set; }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Wraps the ScahrCommand.IsValid() method.  
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (Command == null)
				return false;

            // A null Explorer leaves whatever explorer the command already holds.
            if( Explorer != null )
                Command.Explorer = Explorer;
			return Command.IsValid();
        }

        /// <summary>
        /// Wraps the ScahrCommand.Execute() method.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (Command == null)
				return;
            
            if( Explorer != null )
                Command.Explorer = Explorer;
			Command.Execute();
        }

        #endregion
    }
}

// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ManagedServices;
using UiViewModels.Actions.DockStates;

namespace UiViewModels.Actions.DockStates
{
    /// <summary>
    /// Sides a dockable content may be docked to; combined as flags.
    /// </summary>
    [Flags]
    public enum Dock
    {
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        Float = 16
    }
}

namespace UiViewModels.Actions
{
    /// <summary>
    /// An action the host lists in its customization UI. The internal texts are the stable
    /// keys; ActionText and Category are the displayed ones.
    /// </summary>
    public interface ICuiAction
    {
        string ActionText { get; }
        string Category { get; }
        string InternalActionText { get; }
        string InternalCategory { get; }
    }

    /// <summary>
    /// An action the host can run as a command.
    /// </summary>
    public interface ICuiActionCommand : ICuiAction, ICommand
    {
        bool IsVisible { get; }
    }

    /// <summary>
    /// Creates several actions at once; the host registers every action returned.
    /// </summary>
    public interface ICuiActionCreator
    {
        IEnumerable<ICuiAction> BatchCreateActionItems();
    }

    /// <summary>
    /// An action whose content the host docks in a window.
    /// </summary>
    public interface ICuiDockableContent
    {
        object CreateDockableContent();
        void SetContentDockMode(object dockableContent, Dock dockMode);
        Type ContentType { get; }
        Dock DockingModes { get; }
        string ObjectName { get; }
        string WindowTitle { get; }
        bool IsMainContent { get; }
        bool DocksMaximized { get; }
    }

    /// <summary>
    /// Base of the plug-in's command actions.
    /// </summary>
    public abstract class CuiActionCommandAdapter : ICuiActionCommand
    {
        public abstract string ActionText { get; }

        public abstract string Category { get; }

        /// <summary>Defaults to the displayed text.</summary>
        public virtual string InternalActionText
        {
            get { return ActionText; }
        }

        /// <summary>Defaults to the displayed category.</summary>
        public virtual string InternalCategory
        {
            get { return Category; }
        }

        public virtual string ButtonText
        {
            get { return ActionText; }
        }

        public virtual string MenuText
        {
            get { return ActionText; }
        }

        public virtual bool IsChecked
        {
            get { return false; }
        }

        public virtual bool IsVisible
        {
            get { return true; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises CanExecuteChanged with this command as sender.
        /// </summary>
        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// Base of the plug-in's actions that provide dockable content. Executing the action
    /// toggles whether the host shows the content (showing creates it through
    /// CreateDockableContent); IsChecked reports that state.
    /// </summary>
    public abstract class CuiDockableContentAdapter : CuiActionCommandAdapter, ICuiDockableContent
    {
        private bool mIsShown;

        public abstract object CreateDockableContent();

        public abstract Type ContentType { get; }

        public abstract Dock DockingModes { get; }

        public abstract string ObjectName { get; }

        public abstract string WindowTitle { get; }

        public virtual bool IsMainContent
        {
            get { return false; }
        }

        public virtual bool DocksMaximized
        {
            get { return true; }
        }

        /// <summary>
        /// Called by the host when the content is docked to another side; nothing to do by default.
        /// </summary>
        public virtual void SetContentDockMode(object dockableContent, Dock dockMode)
        {
        }

        public override bool IsChecked
        {
            get { return mIsShown; }
        }

        /// <summary>
        /// Toggles the shown state; on showing, the content is created as the host does.
        /// </summary>
        public override void Execute(object parameter)
        {
            mIsShown = !mIsShown;
            if (mIsShown)
                CreateDockableContent();
        }
    }

    /// <summary>
    /// Placeholder action shown for a menu entry whose action cannot be resolved; it does nothing.
    /// </summary>
    public class CuiActionDesignStub : ICuiActionCommand
    {
        public string ActionText { get; set; }

        public string Category
        {
            get { return string.Empty; }
        }

        public string InternalActionText
        {
            get { return ActionText; }
        }

        public string InternalCategory
        {
            get { return Category; }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public bool CanExecute(object parameter)
        {
            return false;
        }

        public void Execute(object parameter)
        {
        }

        /// <summary>Never raised: a design stub can never execute.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// Command wrapping one of the host's action items.
    /// </summary>
    public class MaxCuiCommand : CuiActionCommandAdapter
    {
        public MaxCuiCommand(MaxActionItem item)
        {
            Item = item;
        }

        /// <summary>The wrapped action item.</summary>
        public MaxActionItem Item { get; private set; }

        public override string ActionText
        {
            get { return Item.DescriptionText; }
        }

        public override string Category
        {
            get { return Item.CategoryText; }
        }

        public string TooltipKey
        {
            get { return Item.TooltipKey; }
        }

        public string ShortcutString
        {
            get { return Item.ShortcutString; }
        }

        public override bool IsChecked
        {
            get { return Item.IsChecked(); }
        }

        public override bool IsVisible
        {
            get { return Item.IsVisible(); }
        }

        public override bool CanExecute(object parameter)
        {
            return Item.IsEnabled();
        }

        public override void Execute(object parameter)
        {
            Item.Execute();
        }
    }

    /// <summary>
    /// Carries an action created after the initial batch.
    /// </summary>
    public class ActionItemEventArgs : EventArgs
    {
        public ICuiAction Action { get; set; }
    }

    /// <summary>
    /// Names the configuration file a dockable content loads from or saves to.
    /// </summary>
    public class CuiDockableContentConfigEventArgs : EventArgs
    {
        public CuiDockableContentConfigEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}

/*
 * Undo and redo for document edits. A Change does and undoes one step, an Operation groups
 * Changes, and OperationManager keeps the undo and redo lists plus the operation marked at save.
 * LazyPropertyBag turns each value assignment into an Operation of one PropertyChange that also
 * records the old value, so every property edit lands on the undo list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	public abstract class Change
	{
		public abstract void Do();
		public abstract void Undo();
	}

	/// <summary>Sets the values of a bag through the editor; undone by the values that they replaced.</summary>
	public class PropertyChange : Change
	{
		private readonly PropertiesEditor mEditor;

		public PropertyChange(PropertiesEditor editor, PropertyBag bag, PropertyBag undoBag)
		{
			mEditor = editor;
			PropertyBag = bag;
			UndoPropertyBag = undoBag;
		}

		public PropertyBag PropertyBag { get; private set; }
		public PropertyBag UndoPropertyBag { get; private set; }

		public override void Do() { Apply(PropertyBag); }
		public override void Undo() { Apply(UndoPropertyBag); }

		private void Apply(PropertyBag bag)
		{
			foreach (string key in bag.Keys)
				mEditor.SetProperty(PropertyPath.Parse(key, bag.Delimiter), bag[key]);
		}
	}

	public class Operation
	{
		public Operation(params Change[] changes) { Changes = changes.ToList(); }
		public List<Change> Changes { get; private set; }
	}

	/// <summary>The operations done on a document, to undo and redo.</summary>
	public class OperationManager
	{
		private readonly List<Operation> mUndo = new List<Operation>();
		private readonly List<Operation> mRedo = new List<Operation>();
		private Operation mSaved;

		public IEnumerable<Operation> UndoableOperations { get { return mUndo; } }
		public IEnumerable<Operation> RedoableOperations { get { return mRedo; } }
		/// <summary>
		/// Dirty means the newest undoable operation is not the one marked at save. With nothing
		/// done and nothing saved, both are null, so a new document is clean; undoing past the save
		/// point makes it dirty again.
		/// </summary>
		public bool IsDirty { get { return mUndo.LastOrDefault() != mSaved; } }

		public void Run(Operation op)
		{
			op.Changes.ForEach(c => c.Do());
			mUndo.Add(op);
			mRedo.Clear();
		}

		/// <summary>
		/// Undoes the newest operation's changes in reverse order, so later steps are reverted
		/// before the earlier ones they may rest on. The operation then goes to the front of the
		/// redo list; this throws when the undo list is empty.
		/// </summary>
		public void Undo()
		{
			Operation op = mUndo.Last();
			mUndo.Remove(op);
			for (int i = op.Changes.Count - 1; i >= 0; i--)
				op.Changes[i].Undo();
			mRedo.Insert(0, op);
		}

		/// <summary>
		/// The front of the redo list is the most recently undone operation; this throws when
		/// nothing is redoable.
		/// </summary>
		public void Redo()
		{
			Operation op = mRedo.First();
			mRedo.Remove(op);
			op.Changes.ForEach(c => c.Do());
			mUndo.Add(op);
		}

		public void MarkSaved()
		{
			mSaved = mUndo.LastOrDefault();
		}
	}

	/// <summary>A bag that holds no values: it reads them from the editor and sets each as one operation.</summary>
	public class LazyPropertyBag : PropertyBag
	{
		private readonly PropertiesEditor mEditor;

		public LazyPropertyBag(PropertiesEditor editor, string delimiter) : base(delimiter)
		{
			mEditor = editor;
		}

		/// <summary>
		/// Reports no keys, so iterating this bag sets nothing; values are reached only by key.
		/// </summary>
		public override IEnumerable<string> Keys { get { return Enumerable.Empty<string>(); } }

		public override object this[string key]
		{
			get { return mEditor.TryGetProperty(PropertyPath.Parse(key, Delimiter), null); }
			set
			{
				// One-key bags for the new value and for the current value, read through the
				// getter before Run changes anything, so the edit can be undone.
				PropertyBag bag = new PropertyBag(Delimiter), undo = new PropertyBag(Delimiter);
				bag[key] = value;
				undo[key] = this[key];
				mEditor.OperationManager.Run(new Operation(new PropertyChange(mEditor, bag, undo)));
			}
		}
	}

	public enum FileSetAction { Add, Delete, Rename, Link, Detach, Edit, Keep, ChangeStatus }

	/// <summary>Files of the project that the host added, deleted, renamed or otherwise changed.</summary>
	public class FileSetEventArgs : EventArgs
	{
		public FileSetEventArgs(FileSetAction action, UrlList sources, UrlList targets)
		{
			Action = action;
			Sources = sources;
			Targets = targets;
		}

		public FileSetAction Action { get; private set; }
		public UrlList Sources { get; private set; }
		public UrlList Targets { get; private set; }
	}
}

/*
 * Provides four subscriber lists, for handlers taking zero to three arguments, that all work the
 * same way. Each keeps its handlers in a linked list, which fixes the call order, and in a
 * dictionary from handler to list node, so Add and Remove find a handler without scanning the
 * list. Add ignores a handler that is already present, so a handler runs at most once per Call.
 * Remove deletes the dictionary entry and the node together, which keeps the two collections in
 * step. Call walks the list from the first node and reads the next node before it invokes the
 * current one.
 */
namespace TMPro
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Lightweight event-dispatching object that allows anyone with a reference to raise the event but only the owner
    /// of this object can manage subscription 
    /// </summary>
    public class FastAction
    {
        /// <summary>
        /// Handlers in the order they were added, walked by Call.
        /// </summary>
        LinkedList<Action> delegates = new LinkedList<Action>();
        /// <summary>
        /// Maps each handler to its node so Remove can unlink it directly; delegate equality
        /// decides whether two handlers are the same entry.
        /// </summary>
        Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Adding a handler twice has no effect, and a null handler throws here because the
            // dictionary rejects null keys.
            if (lookup.ContainsKey(rhs))
                return;

            // AddLast returns the new node, which is stored so that Remove can unlink it later.
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;

            // Removing a handler that was never added, or was already removed, does nothing.
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            // Handlers run in the order they were added; the next node is taken first, so a handler
            // may remove itself.
            for (LinkedListNode<Action> node = delegates.First, next; node != null; node = next)
            {
                next = node.Next;
                node.Value();
            }
        }
    }

    public class FastAction<A>
    {
        /// <summary>
        /// Same two-collection layout as the non-generic version, with one argument per handler.
        /// </summary>
        LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            LinkedListNode<Action<A>> node;

            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// The same argument is passed to each handler in the order they were added.
        /// </summary>
        public void Call(A a)
        {
            // Reading next before the call lets the current handler remove itself without ending
            // the walk.
            for (LinkedListNode<Action<A>> node = delegates.First, next; node != null; node = next)
            {
                next = node.Next;
                node.Value(a);
            }
        }
    }

    public class FastAction<A, B>
    {
        LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

        public void Add(Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B> rhs)
        {
            LinkedListNode<Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Both arguments go to each handler, and handlers are invoked in the order they were
        /// added.
        /// </summary>
        public void Call(A a, B b)
        {
            for (LinkedListNode<Action<A, B>> node = delegates.First, next; node != null; node = next)
            {
                next = node.Next;
                node.Value(a, b);
            }
        }
    }

    public class FastAction<A, B, C>
    {
        LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

        public void Add(Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B, C> rhs)
        {
            LinkedListNode<Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Handlers run in the order they were added, and each receives all three arguments.
        /// </summary>
        public void Call(A a, B b, C c)
        {
            for (LinkedListNode<Action<A, B, C>> node = delegates.First, next; node != null; node = next)
            {
                next = node.Next;
                node.Value(a, b, c);
            }
        }
    }

}

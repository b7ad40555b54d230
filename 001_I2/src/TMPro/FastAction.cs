/*
 * Four invocation lists for actions with zero, one, two and three arguments, each keeping its
 * delegates in a LinkedList in insertion order plus a Dictionary from delegate to its list node.
 * Add appends only when the delegate is not yet in the dictionary, so a duplicate is ignored
 * rather than called twice. Remove uses the stored node to unlink it without scanning the list.
 * Call walks the list from First and invokes each delegate with the given arguments.
 */
namespace TMPro
{

    public class FastAction
    {
        /// <summary>
        /// Holds the call order; a delegate's position is fixed when it is first added.
        /// </summary>
        System.Collections.Generic.LinkedList<System.Action> delegates = new System.Collections.Generic.LinkedList<System.Action>();
        /// <summary>
        /// Maps each delegate to its own node, so membership tests and removals need no list walk;
        /// delegate keys compare by target and method, so an equal delegate created anew finds the
        /// same entry.
        /// </summary>
        System.Collections.Generic.Dictionary<System.Action, System.Collections.Generic.LinkedListNode<System.Action>> lookup = new System.Collections.Generic.Dictionary<System.Action, System.Collections.Generic.LinkedListNode<System.Action>>();

        public void Add(System.Action rhs)
        {
            // Already registered: it keeps its original place and is not added a second time.
            if (lookup.ContainsKey(rhs)) {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action rhs)
        {
            System.Collections.Generic.LinkedListNode<System.Action> node;
            // Removing an unregistered delegate does nothing; both collections are updated
            // together so they stay in step.
            if ( lookup.TryGetValue(rhs, out node) ) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            var node = delegates.First;
            // Next is read after each call, so a delegate appended during the pass is reached in
            // the same pass; an exception from a delegate leaves the loop and later delegates are
            // not called.
            while (node != null) {
                node.Value();
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Same scheme as the parameterless list, with one argument passed to every delegate.
    /// </summary>
    public class FastAction<A>
    {
        System.Collections.Generic.LinkedList<System.Action<A>> delegates = new System.Collections.Generic.LinkedList<System.Action<A>>();
        System.Collections.Generic.Dictionary<System.Action<A>, System.Collections.Generic.LinkedListNode<System.Action<A>>> lookup = new System.Collections.Generic.Dictionary<System.Action<A>, System.Collections.Generic.LinkedListNode<System.Action<A>>>();

        public void Add(System.Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs)) {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A> rhs)
        {
            System.Collections.Generic.LinkedListNode<System.Action<A>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            var node = delegates.First;
            while (node != null) {
                node.Value(a);
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Same scheme with two arguments.
    /// </summary>
    public class FastAction<A, B>
    {
        System.Collections.Generic.LinkedList<System.Action<A, B>> delegates = new System.Collections.Generic.LinkedList<System.Action<A, B>>();
        System.Collections.Generic.Dictionary<System.Action<A, B>, System.Collections.Generic.LinkedListNode<System.Action<A, B>>> lookup = new System.Collections.Generic.Dictionary<System.Action<A, B>, System.Collections.Generic.LinkedListNode<System.Action<A, B>>>();

        public void Add(System.Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs)) {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A, B> rhs)
        {
            System.Collections.Generic.LinkedListNode<System.Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            var node = delegates.First;
            while (node != null) {
                node.Value(a, b);
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Same scheme with three arguments.
    /// </summary>
    public class FastAction<A, B, C>
    {
        System.Collections.Generic.LinkedList<System.Action<A, B, C>> delegates = new System.Collections.Generic.LinkedList<System.Action<A, B, C>>();
        System.Collections.Generic.Dictionary<System.Action<A, B, C>, System.Collections.Generic.LinkedListNode<System.Action<A, B, C>>> lookup = new System.Collections.Generic.Dictionary<System.Action<A, B, C>, System.Collections.Generic.LinkedListNode<System.Action<A, B, C>>>();

        public void Add(System.Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs)) {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A, B, C> rhs)
        {
            System.Collections.Generic.LinkedListNode<System.Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b, C c)
        {
            var node = delegates.First;
            while (node != null) {
                node.Value(a, b, c);
                node = node.Next;
            }
        }
    }


}

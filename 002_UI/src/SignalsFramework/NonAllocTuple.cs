namespace SignalsFramework
{
    /// <summary>
    /// Payload of a two-value signal; a struct, so firing allocates nothing.
    /// </summary>
    public struct NonAllocTuple<T1, T2>
    {
        public T1 X1;
        public T2 X2;
    }
}

namespace System.Linq {
}

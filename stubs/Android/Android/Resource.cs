// Stands in for Mono.Android's Android.Resource (android.R): the framework's own resource ids, with Android's public values.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 0x0102002c;
            public const int Text1 = 0x01020014;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SelectDialogItem = 0x01090011;
            public const int SelectDialogSingleChoice = 0x01090012;
            public const int SelectDialogMultiChoice = 0x01090013;
        }
    }
}

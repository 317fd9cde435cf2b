// The project's hidden strings. Each method returns its own name; the two that callers pass to new Guid(...) return a
// fixed GUID. The texts themselves are not part of this repository.
namespace Resources.Strings
{
    public static class StringTable
    {
        /// <summary>
        /// nameof yields the method's own identifier, so CategorySeparator() returns
        /// "CategorySeparator", and renaming a method changes what it returns.
        /// </summary>
        public static string CategorySeparator() => nameof(CategorySeparator);
        /// <summary>
        /// Both GUID strings use the hyphenated 32-hex-digit form that new Guid(string) parses. A
        /// changed digit yields a different Guid, and a broken layout makes the constructor throw
        /// FormatException.
        /// </summary>
        public static string Eee() => "8f0d6b52-3c1e-4b7a-9d57-2a61c4e0b1a1";
        public static string Efi() => "c3a9e4d0-5b27-4f0e-8e1c-7d94b2f6a3e5";
        public static string Egb() => nameof(Egb);
        public static string Egc() => nameof(Egc);
        public static string Egd() => nameof(Egd);
        public static string Egg() => nameof(Egg);
        public static string Egi() => nameof(Egi);
        public static string Egl() => nameof(Egl);
        public static string Egm() => nameof(Egm);
        public static string Egr() => nameof(Egr);
        public static string Egy() => nameof(Egy);
        public static string Egz() => nameof(Egz);
        public static string Ehj() => nameof(Ehj);
        public static string Eho() => nameof(Eho);
        public static string Ehq() => nameof(Ehq);
        public static string Ehv() => nameof(Ehv);
        public static string Eiy() => nameof(Eiy);
        public static string Ejg() => nameof(Ejg);
        public static string Ejh() => nameof(Ejh);
        public static string Ejj() => nameof(Ejj);
        public static string Ejk() => nameof(Ejk);
        public static string Ejn() => nameof(Ejn);
        public static string Ejo() => nameof(Ejo);
        public static string Ejp() => nameof(Ejp);
        public static string Ejq() => nameof(Ejq);
        public static string Ejy() => nameof(Ejy);
        public static string Ejz() => nameof(Ejz);
        public static string Ekp() => nameof(Ekp);
        public static string OwnedByOthersLogPrefix() => nameof(OwnedByOthersLogPrefix);
        public static string RevisionDateSeparator() => nameof(RevisionDateSeparator);
        public static string UnableToAnnotateInstanceMessage() => nameof(UnableToAnnotateInstanceMessage);
    }

    public static class TextResources
    {
        /// <summary>
        /// A second table with the same nameof pattern, for example 귵() returns "귵". Nesting it in
        /// TextResources keeps its full name apart from the StringTable above.
        /// </summary>
        public static class StringTable
        {
            public static string 귱긅() => nameof(귱긅);
            public static string 귱깍() => nameof(귱깍);
            public static string 귱깙() => nameof(귱깙);
            public static string 귲긖() => nameof(귲긖);
            public static string 귵() => nameof(귵);
            public static string 긐극() => nameof(긐극);
            public static string 긤깁() => nameof(긤깁);
            public static string 긭귬() => nameof(긭귬);
            public static string 긭귳() => nameof(긭귳);
            public static string 긭긋() => nameof(긭긋);
            public static string 긭긍() => nameof(긭긍);
            public static string 긭긖() => nameof(긭긖);
            public static string 긭기() => nameof(긭기);
            public static string 긭긴() => nameof(긭긴);
            public static string 긭긶() => nameof(긭긶);
            public static string 긭긿() => nameof(긭긿);
            public static string 긭김() => nameof(긭김);
            public static string 긭깆() => nameof(긭깆);
            public static string 긭깡() => nameof(긭깡);
            public static string 긭깦() => nameof(긭깦);
        }
    }
}

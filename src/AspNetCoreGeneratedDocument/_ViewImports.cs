namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Linq;
    using global::System.Collections.Generic;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#line default
#line hidden
    using global::System.Linq.Expressions;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.AspNetCore.Razor.TagHelpers;
}
#pragma warning restore 1591

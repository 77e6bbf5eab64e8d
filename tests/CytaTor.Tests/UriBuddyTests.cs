/*
 * Checks how ParameterDictionary and the Uri and UriBuilder extensions turn pairs into a query.
 * Keys and values are URL-encoded, with '+' for a space and %26 and %3D for '&' and '='. Pairs are
 * joined with '&' unless another separator is given. Any query already on the base URI is
 * replaced, not merged.
 */
namespace CytaTor.Tests
{
	using System;
	using System.Collections.Generic;
	using CytaTor.UriBuddy;
	using Xunit;
	
	public class UriBuddyTests
	{
		static ParameterDictionary Pairs()
		{
			// Both the keys and the values hold characters that need encoding, so each test can
			// tell which parts were encoded.
			return new ParameterDictionary { { "a b", "x&y" }, { "c", "1=2" } };
		}
		
		[Fact]
		public void CreateUriEncodesPairsIntoTheBaseQuery()
		{
			var uri = Pairs().CreateUri(new Uri("http://host/p?old=1"));
			
			Assert.Equal("http://host/p?a+b=x%26y&c=1%3D2", uri.AbsoluteUri);
			Assert.Equal("a+b=x%26y&c=1%3D2", Pairs().ToString());
		}
		
		[Fact]
		public void CreateUriWithPathReplacesPathAndSetsQuery()
		{
			// The path argument replaces the whole base path "/base/p" instead of resolving
			// against it, and a null path throws ArgumentNullException.
			var uri = Pairs().CreateUri(new Uri("http://host/base/p?old=1"), "/other");
			
			Assert.Equal("http://host/other?a+b=x%26y&c=1%3D2", uri.AbsoluteUri);
			Assert.Throws<ArgumentNullException>(() => Pairs().CreateUri(new Uri("http://host/"), null));
		}
		
		[Theory]
		[InlineData(UrlEncoderOptions.None, "a b=x&y;c=1=2")]
		[InlineData(UrlEncoderOptions.EncodeKeys, "a+b=x&y;c=1=2")]
		[InlineData(UrlEncoderOptions.EncodeValues, "a b=x%26y;c=1%3D2")]
		public void ToQueryStringEncodesOnlyTheFlaggedParts(UrlEncoderOptions options, string expected)
		{
			Assert.Equal(expected, Pairs().ToQueryString(";", options));
			// An empty dictionary gives an empty string whatever the options.
			Assert.Equal("", new ParameterDictionary().ToQueryString(";", options));
		}
		
		[Fact]
		public void QueryValuesAndStringsReplaceTheExistingQuery()
		{
			var baseUri = new Uri("http://host/p?old=1");
			var builder = new UriBuilder(baseUri);
			builder.BuildQueryString(Pairs());
			
			Assert.Equal("http://host/p?a+b=x%26y&c=1%3D2", baseUri.AppendQueryValues(Pairs()).AbsoluteUri);
			Assert.Equal("http://host/p?a+b=x%26y&c=1%3D2", builder.Uri.AbsoluteUri);
			Assert.Equal("http://host/p?raw=1", baseUri.AppendQueryString("raw=1").AbsoluteUri);
		}
		
		[Fact]
		public void AppendPathResolvesAgainstTheBaseOrReturnsItUnchanged()
		{
			var relativeBase = new Uri("a/b", UriKind.Relative);
			
			// "c" resolves against "/a/b" by replacing its last segment, which gives "/a/c".
			Assert.Equal("http://host/a/c", new Uri("http://host/a/b").AppendPath("c").AbsoluteUri);
			// A relative base cannot be resolved against, so the same instance comes back.
			Assert.Same(relativeBase, relativeBase.AppendPath("c"));
		}
	}
}

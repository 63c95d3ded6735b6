namespace com.garvilin.Common { }

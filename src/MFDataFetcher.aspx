<%@ Page Language="C#" Inherits="MF_MFDataFetcher" %>

<spritesheet name="flags">
	<sprite name="flags">
		<texture name=".\textures\set_flags.bmp">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="avalon"><frame><x>0</x><y>0</y><w>64</w><h>40</h></frame></animation>
		<animation name="borealis"><frame><x>64</x><y>0</y><w>64</w><h>40</h></frame></animation>
		<animation name="rsa"><frame><x>0</x><y>0</y><w>64</w><h>40</h></frame></animation>
	</sprite>
</spritesheet>
